using UnityEngine;
using UMod.Interface.Runtime;

namespace UMod.Interface
{
    /// <summary>
    /// Required to use the ModInheritFromAttribute, this class will proxy method calls to its 
    /// Reference target
    /// </summary>
    internal abstract class ModInherit : ModScriptBehaviour
    {
        // Backing field for property ScriptInheritsFrom.
        private string cachedClass = "";

        /// <summary>
        /// Resolves the target class from ModInheritFromAttribute on the runtime type, not on
        /// ModInherit itself, because inherit is false and the attribute is placed on the concrete
        /// subclass.
        /// </summary>
        internal string ScriptInheritsFrom
        {
            get
            {
                // has a class name been computed?
                if (string.IsNullOrEmpty(cachedClass))
                {
                    // all tha gets
                    var attributes = this.GetType().GetCustomAttributes(
                        typeof(ModInheritFromAttribute), 
                        false);

                    // Return an empty string
                    if (attributes.Length == 0)
                    {
                        // No attribute means nothing is cached, so the reflection lookup repeats
                        // on every access for such a script.
                        return "";
                    }

                    // Don't look back in anger, there will never be more than one
                    var attribute = attributes[0] as ModInheritFromAttribute;

                    // Return the inherited class
                    return cachedClass = attribute.TargetClass;
                }

                // Return a cached result, no reason to compute it multiple times
                return cachedClass;
            }
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public void invoke(string message)
        {
            // invoke the method
            ModScripts.Invoke(
                CreateMagicString(message));     
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public void invoke(string message, object param)
        {
            // invoke the method
            ModScripts.Invoke(
                CreateMagicString(message), param);
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public void invoke(string message, params object[] param)
        {
            // invoke the method
            ModScripts.Invoke(
                CreateMagicString(message), param);
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public object InvokeReturn(string message)
        {
            // invoke the method
            return ModScripts.InvokeReturn(
                CreateMagicString(message));     
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public object InvokeReturn(string message, object param)
        {
            // invoke the method
            return ModScripts.InvokeReturn(
                CreateMagicString(message), param);
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public object InvokeReturn(string message, params object[] param)
        {
            // invoke the method
            return ModScripts.InvokeReturn(
                CreateMagicString(message), param);
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public T InvokeReturn<T>(string message)
        {
            // invoke the method
            return ModScripts.InvokeReturn<T>(
                CreateMagicString(message));     
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public T InvokeReturn<T>(string message, object param)
        {
            // invoke the method
            return ModScripts.InvokeReturn<T>(
                CreateMagicString(message), param);
        }

        /// <summary>
        /// This is a ModInherit's invoke handler, it will proxy to the target Reference method
        /// </summary>
        /// <param name="message"></param>
        public T InvokeReturn<T>(string message, params object[] param)
        {
            // invoke the method
            return ModScripts.InvokeReturn<T>(
                CreateMagicString(message), param);
        }

        /// <summary>
        /// Builds the key "object name.target class.message", e.g. a GameObject named "Door"
        /// inheriting "Openable" with message "Open" gives "Door.Openable.Open". Because name is
        /// the GameObject name, renaming the object changes every key it proxies.
        /// </summary>
        private string CreateMagicString(string message)
        {
            // An empty ScriptInheritsFrom still produces two dots, as in "Door..Open".
            return
                    string.Format(
                        "{0}.{1}.{2}",
                        name,
                        this.ScriptInheritsFrom,
                        message
                        );
        }
    }
}
