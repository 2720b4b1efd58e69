/*
 * Runs a set of mod script proxies on a Unity component, forwarding load, per-frame update and
 * unload calls to each proxy whose instance implements IMod. CreateEnvironment builds the
 * component under the mod's owner object and supplies its host context. AddScript and RemoveScript
 * maintain a list plus an array snapshot of it, and Update iterates that snapshot. Proxies added
 * before Start are loaded in Start, and later ones are loaded at once. Every mod call is wrapped
 * so that an exception is logged and does not stop the other proxies.
 */
using System;
using System.Collections.Generic;

using UMod.Interface;
using UMod.Interface.Runtime;
using UMod.Shared;

using UnityEngine;

namespace UMod.Scripting.Runtime
{
    /// <summary>
    /// Executes a binding list of script proxies
    /// This will automatically mirror events to all proxies
    /// </summary>
    internal sealed class ScriptExecution : MonoBehaviour
    {
        public bool IsExecutingScripts
        {
            get
            {
                return scripts.Count > 0;
            }
        }

        /// <summary>
        /// Returns the snapshot array, which is rebuilt on every add and remove, not the live list.
        /// </summary>
        public ScriptProxy[] ExecutingScripts
        {
            get
            {
                return proxies;
            }
        }

        private readonly List<ScriptProxy> scripts = new List<ScriptProxy>();
        private ScriptProxy[] proxies = new ScriptProxy[] { };

        public void AddScript(ScriptProxy proxy)
        {
            // A proxy that is already present is ignored, so it is never loaded twice.
            if(!scripts.Contains(proxy))
            {
                scripts.Add(proxy);
                proxies = scripts.ToArray();

                try
                {
                    // Hands the proxy the shared host context; any failure here is swallowed, so
                    // the proxy is still added and loaded.
                    proxy.Fields[HostContext.bridgeFieldName, BindMode.Inherited] = hostContext;
                }
                catch
                {

                }
                // Before Start has run, loading waits for Start; afterwards the new proxy is
                // loaded right away.
                if (started)
                    SafeCallOnLoaded(proxy);
            }
        }

        public void RemoveScript(ScriptProxy proxy)
        {
            if (scripts.Contains(proxy))
            {
                scripts.Remove(proxy);
                proxies = scripts.ToArray();

                SafeCallOnUnloaded(proxy);
            }
        }

        public void RemoveScripts()
        {
            // A copy is iterated because RemoveScript changes the list, and changing a List while
            // enumerating it throws.
            List<ScriptProxy> copy = new List<ScriptProxy>();
            foreach(ScriptProxy script in scripts)
            {
                copy.Add(script);
            }

            foreach(ScriptProxy script in copy)
            {
                RemoveScript(script);
            }
            scripts.Clear();
        }

        public void Awake()
        {
            // Proxies about to be disposed are removed, which also calls their unload hook.
            ScriptProxy.OnWillDispose += RemoveScript;
        }

        public void Start()
        {
            foreach (ScriptProxy behaviour in scripts)
                SafeCallOnLoaded(behaviour);
            started = true;
        }

        public void Update()
        {
            // The snapshot is iterated, so a script added or removed during an update does not
            // break the loop.
            foreach (ScriptProxy behaviour in proxies)
                SafeCallOnUpdate(behaviour);
        }

        public void OnDestroy()
        {
            // Unsubscribes first, so the static event no longer calls into this destroyed
            // component, then unloads every remaining proxy.
            ScriptProxy.OnWillDispose -= RemoveScript;
            RemoveScripts();
        }

        private void SafeCallOnLoaded(ScriptProxy proxy)
        {
            if (proxy == null)
                return;
            // Proxies whose instance is not an IMod are skipped.
            IMod mod = proxy.GetInstanceAs<IMod>(false);
            if (mod == null)
                return;
            try
            {
                mod.OnModLoaded();
            }
            catch(Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private void SafeCallOnUpdate(ScriptProxy proxy)
        {
            if (proxy == null)
                return;
            IMod mod = proxy.GetInstanceAs<IMod>(false);
            if (mod == null)
                return;
            try
            {
                mod.OnModUpdate();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        private void SafeCallOnUnloaded(ScriptProxy proxy)
        {
            if (proxy == null)
                return;
            IMod mod = proxy.GetInstanceAs<IMod>(false);
            if (mod == null)
                return;
            try
            {
                mod.OnModUnload();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        public static ScriptExecution CreateEnvironment(ModContext context)
        {
            GameObject gameObject = new GameObject("ScriptRuntine");
            gameObject.transform.SetParent(context.Owner.transform);
            ScriptExecution component = gameObject.AddComponent<ScriptExecution>();
            // AddComponent has already run Awake at this point, but these fields are set before
            // Start, which is when loading begins.
            component.context = context;
            component.hostContext = new HostContext(context.Host, context.Assets, context.Scripts, context.Security);
            return component;
        }

        private ModContext context;
        private HostContext hostContext;
        private bool started;
    }
}
