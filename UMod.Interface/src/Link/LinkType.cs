/*
 * Declares two serializable link kinds, visible only within this assembly.
 */
using System;

namespace UMod.Interface.Link
{
   [Serializable]
   internal enum LinkType
   {
      GameScriptLink,
      CompileTimeLink
   }
}
