using System;
using UnityEngine;

namespace UMod
{
    /// <summary>
    /// Marked public for the expose setting; the attribute is not inherited, so derived behaviours
    /// do not get it.
    /// </summary>
    [ModClass(ModClassExpose.Public)]
    public abstract class ModBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Returns if any ModHost's mod is loaded
        /// </summary>
        public bool IsModLoaded
        {
            get
            {
                // Checks every host, not just one for this behaviour, so this is true when any mod
                // anywhere is loaded.
                ModHost[] hosts = Hosts;
                foreach (ModHost host in hosts)
                {
                    if (host.IsModLoaded)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the hosts running this behaviour class
        /// </summary>
        public ModHost[] Hosts
        {
            get
            {
                // Always returns all hosts; nothing here ties a host to a particular behaviour.
                return ModHost.AllModHosts;
            }
        }

        /// <summary>
        /// Gets the current active host running this behaviour class
        /// </summary>
        /// <remarks>
        /// Useful only when multiple mods are loaded and direct host interaction
        /// needs to be done with scripted behaviours
        /// </remarks>
        public ModHost ActiveHost
        {
            get
            {
                ModHost[] hosts = ModHost.AllModHosts;
                // With no hosts, this returns null. Otherwise it is whichever host comes first in
                // AllModHosts, which may not be the one that loaded this script.
                if (hosts.Length == 0)
                {
                    return null;
                }

                return hosts[0];
            }
        }

        /// <summary>
        /// Event called when the mod loads
        /// </summary>
        protected virtual void OnModLoaded(ModHost host)
        {
        }

        /// <summary>
        /// Event called when the mod unloads
        /// </summary>
        protected virtual void OnModUnloaded(ModHost host)
        {
        }

        internal static event Action<ModBehaviour> OnInheritBehaviourCreated;

        internal static event Action<ModBehaviour> OnInheritBehaviourDestroyed;

        /// <summary>
        /// Forwards with a null inherit class to Mod.VirtualMessage, whose body is empty, so these
        /// calls do nothing.
        /// </summary>
        public void VirtualMessage(string methodName)
        {
            Mod.VirtualMessage(null, methodName);
        }

        public void VirtualMessage(string methodName, object arg)
        {
            Mod.VirtualMessage(null, methodName, arg);
        }

        public void VirtualMessage(string methodName, params object[] args)
        {
            Mod.VirtualMessage(null, methodName, args);
        }

        /// <summary>
        /// Broadcasts a message to only scripts derived from ModBehaviour
        /// </summary>
        /// <param name="methodName">The method's name</param>
        /// <remarks>
        /// This is similar to BroadcastMessage except it does not call any methods
        /// on any serialized objects like BroadcastMessage does.
        /// </remarks>
        public void BroadcastModMessage(string methodName)
        {
            // Sends to every host's script context, not only the mod that owns this behaviour.
            Mod.BroadcastMessage(methodName);
        }

        /// <summary>
        /// Broadcasts a message to only scripts derived from ModBehaviour
        /// </summary>
        /// <param name="methodName">The method's name</param>
        /// <remarks>
        /// This is similar to BroadcastMessage except it does not call any methods
        /// on any serialized objects like BroadcastMessage does. Additionally,
        /// this method will only accept one argument.
        /// </remarks>
        public void BroadcastModMessage(string methodName, object arg)
        {
            Mod.BroadcastMessage(methodName, arg);
        }

        /// <summary>
        /// Broadcasts a message to only scripts derived from ModBehaviour
        /// </summary>
        /// <param name="methodName">The method's name</param>
        /// <remarks>
        /// This is similar to BroadcastMessage except it does not call any methods
        /// on any serialized objects like BroadcastMessage does. Additionally,
        /// this method accepts unlimited arguments
        /// </remarks>
        public void BroadcastModMessage(string methodName, params object[] args)
        {
            Mod.BroadcastMessage(methodName, args);
        }

        internal static void InvokeModLoadEvent(ModHost host)
        {
            // The scene search skips inactive objects, so they get no notice. Disabled components
            // are skipped by the check below.
            ModBehaviour[] behaviours = GameObject.FindObjectsOfType<ModBehaviour>();
            foreach (ModBehaviour behaviour in behaviours)
            {
                if (!behaviour.enabled)
                {
                    continue;
                }

                behaviour.OnModLoaded(host);
            }
        }

        internal static void InvokeModUnloadEvent(ModHost host)
        {
            // Same filtering as the load event: inactive objects and disabled components are not
            // notified.
            ModBehaviour[] behaviours = GameObject.FindObjectsOfType<ModBehaviour>();
            foreach (ModBehaviour behaviour in behaviours)
            {
                if (!behaviour.enabled)
                {
                    continue;
                }

                behaviour.OnModUnloaded(host);
            }
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }
    }
}
