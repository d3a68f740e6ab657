/*
 * Stand-in for FacilityMeltdown: keeps the meltdown listeners and calls each one when the host
 * starts a meltdown.
 */
using System;
using System.Collections.Generic;

namespace FacilityMeltdown.API
{
    public static class MeltdownAPI
    {
        private static readonly List<Action> listeners = new List<Action>();

        public static void RegisterMeltdownListener(Action callback)
        {
            listeners.Add(callback);
        }

        /// <summary>
        /// Called by the host, as the reactor's removal would in the game.
        /// </summary>
        public static void StartMeltdown()
        {
            Console.WriteLine("[meltdown] the reactor melts down");
            foreach (var listener in listeners)
                listener();
        }
    }
}
