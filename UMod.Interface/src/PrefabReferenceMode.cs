/*
 * Declares an assembly-internal choice between scene links and asset links.
 */
namespace UMod.Interface
{
   internal enum PrefabReferenceMode
   {
      SceneLink,
      AssetLink,
   }
}
