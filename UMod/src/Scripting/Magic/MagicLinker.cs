using System;
using System.Reflection;
using System.Collections.Generic;

using UMod.Shared;

using UnityEngine;

namespace UMod.Scripting.Magic
{
    /// <summary>
    /// Links 'real' game types via reflection from a parser result
    /// </summary>
    internal sealed class MagicLinker : Singleton<MagicLinker>
    {
        /// <summary>
        /// Attempts to parse an input string, and reflect onto the current game host's instance
        /// This will return false and in input was not a valid magic link, supplied as null
        /// </summary>
        /// <param name="input">A string of user input</param>
        /// <param name="links">An output to write any linked instances from the magic string</param>
        /// <param name="broadcast">Links to all potential assemblies during runtime</param>
        /// <returns></returns>
        public bool TryLink(string input, out MagicLink[] links, bool broadcast)
        {
            // Both values live in fields of the shared singleton so the helper methods can read
            // them. Each call therefore overwrites them first.
            results = null;
            this.broadcast = broadcast;

            if (!MagicParser.Get.TryParse(input, out results))
            {
                links = null;
                return false;
            }

            // This is null when nothing matched, or when the single chosen match lacks the member.
            // In broadcast mode an empty array still counts as success.
            links = LinkFromGame();
            return links != null;
        }

        private MagicLink[] LinkFromGame()
        {
            List<object> potentialMatches = new List<object>();

            //I know this is awfully slow, I know, I know
            foreach (MonoBehaviour script in GameMasterDomain.FindAllScriptInstances())
            {
                // Each filter applies only to a part the path supplied. A bare member path tests
                // every script instance.
                if (results.HasObjectName)
                {
                    if (script.gameObject.name != results.TargetObject)
                    {
                        Debug.Log("Object name does not match");
                        continue;
                    }
                }

                if (results.HasScriptName)
                {

                    // Only the short type name is compared, so same-named classes in different
                    // namespaces all match.
                    if (script.GetType().Name != results.TargetScript)
                    {
                        Debug.Log("Script Name does not match " + script.GetType().Name + ", " + results.TargetScript);
                        continue;
                    }
                }

                if (results.HasMemberName)
                {
                    // ProcessType's flags let non-public members match too; exposure is checked
                    // at resolve time.
                    if (ProcessType(script.GetType()).Length == 0)
                    {
                        Debug.Log("Member name does not match");
                        continue;
                    }
                }
                potentialMatches.Add(script);
            }

            return LinkPotentialTypes(potentialMatches);
        }

        private MagicLink[] LinkPotentialTypes(List<object> potentialMatches)
        {
            if(potentialMatches.Count == 0)
            {
                Log.Error(this, "Failed to link script '", results.ToString(), "', Are you sure it exists?");
                return null;
            }

            // Broadcast links every match that carries the member and silently skips those that do
            // not.
            if (broadcast)
            {
                List<MagicLink> links = new List<MagicLink>();
                for (int i = 0; i < potentialMatches.Count; i++)
                {
                    MemberInfo[] memberInfo = ProcessType(potentialMatches[i].GetType());
                    if (memberInfo != null && memberInfo.Length != 0)
                        links.Add(new MagicLink(memberInfo, potentialMatches[i]));
                }
                return links.ToArray();
            }


            // Without broadcast, only the first match in FindAllScriptInstances order is used. The
            // rest are just counted in the warning.
            if (potentialMatches.Count > 1)
                Log.Warning(this, "Magic string '", results, "' is ambiguous, '", potentialMatches.Count, "' potential matches found");

            object golden = potentialMatches[0];
            MemberInfo[] member = ProcessType(golden.GetType());
            if (member == null || member.Length == 0)
            {
                Log.Error(this, "Failed to link game member '", results.TargetMember, "', Are you sure it exists?");
                return null;
            }
            return new MagicLink[] { new MagicLink(member, golden) };
        }

        private MemberInfo[] ProcessType(Type type)
        {
            // Non-public and static members are included here. Exposure is checked by
            // ExposeResolver at resolve time, not while linking.
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            return type.GetMember(results.TargetMember, flags);
        }

        /// <summary>
        /// Determines if we search all domains
        /// </summary>
        private bool broadcast;

        /// <summary>
        /// The parser result we have attempted to link
        /// </summary>
        private MagicParserResult results;
    }
}
