/*
 * Closes the application through Application.Quit for any caller that needs to exit.
 */
using UnityEngine;

namespace VideUnDesert.Core
{
    public static class GameExit
    {
        public static void Quit()
        {
            Application.Quit();
        }
    }
}
