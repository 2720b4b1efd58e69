using System;
using System.Text;

namespace UMod.Scripting.Magic
{
    /// <summary>
    /// The result of a magic parsing operation
    /// This result has at least target (name) and member (field) components
    /// A script and/or object component are also available
    /// </summary>
    internal sealed class MagicParserResult
    {
        /// <summary>
        /// Determines if the input from the user (from which this result was constructed) has an object name
        /// </summary>
        public bool HasObjectName
        {
            get
            {
                // Only the constructors set Usage, so an object name never appears without a
                // script name.
                return (Usage & MagicUsage.Object) != 0;
            }
        }

        /// <summary>
        /// Determines if the input from the user (from which this result was constructed) has a script name
        /// </summary>
        public bool HasScriptName
        {
            get
            {
                return (Usage & MagicUsage.Script) != 0;
            }
        }

        /// <summary>
        /// Determines if the input from the user (from which this result was constructed) has a member name
        /// </summary>
        public bool HasMemberName
        {
            get
            {
                return (Usage & MagicUsage.Member) != 0;
            }
        }

        /// <summary>
        /// The object name of this magical result
        /// If an object name is not available, an empty string is returned
        /// </summary>
        public string TargetObject
        {
            // Parts that a constructor does not set keep an empty string rather than null.
            get;
        } = "";

        /// <summary>
        /// The script name of this magical result
        /// If a script name is not available, an empty string is returned
        /// </summary>
        public string TargetScript
        {
            get;
        } = "";

        /// <summary>
        /// The member name, this is a variable, property, or method name
        /// Member names are guarenteed to be available on all cases
        /// </summary>
        public string TargetMember
        {
            // Every constructor sets this, but it can be an empty string when the input ends with
            // a dot.
            get;
        } = "";

        /// <summary>
        /// Gets the usage of this magic result
        /// </summary>
        public MagicUsage Usage
        {
            // There is no setter, so the flags chosen by the constructor never change.
            get;
        }

        /// <summary>
        /// Constructs a magic result for a member
        /// </summary>
        /// <param name="member"></param>
        public MagicParserResult(string member)
        {
            TargetMember = member;
            Usage = MagicUsage.Member;
        }

        /// <summary>
        /// Constructs a magic result for a script and member
        /// </summary>
        /// <param name="script"></param>
        /// <param name="member"></param>
        public MagicParserResult(string script, string member)
        {
            TargetScript = script;
            TargetMember = member;
            Usage = MagicUsage.Script | MagicUsage.Member;
        }

        /// <summary>
        /// Constructs a magic result for a gameobject, script, and member
        /// </summary>
        /// <param name="gameobject"></param>
        /// <param name="script"></param>
        /// <param name="member"></param>
        public MagicParserResult(string gameobject, string script, string member)
        {
            TargetObject = gameobject;
            TargetScript = script;
            TargetMember = member;
            Usage = MagicUsage.Object | MagicUsage.Script | MagicUsage.Member;
        }

        /// <summary>
        /// Basic formatter all users to print the magic string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // This rebuilds the dotted path from the flagged parts. ("Player", "Health", "hp")
            // prints "Player.Health.hp", and ("hp") prints "hp".
            StringBuilder builder = new StringBuilder();
            if (HasObjectName)
            {
                builder.Append(TargetObject);
                builder.Append('.');
            }
            if(HasScriptName)
            {
                builder.Append(TargetScript);
                builder.Append('.');
            }
            if(HasMemberName)
            {
                builder.Append(TargetMember);
            }

            return builder.ToString();
        }
    }
}
