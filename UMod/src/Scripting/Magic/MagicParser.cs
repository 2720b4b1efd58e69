using System;

using UMod.Shared;

namespace UMod.Scripting.Magic
{
    /// <summary>
    /// Parsers a basic magical string
    /// </summary>
    internal sealed class MagicParser : Singleton<MagicParser>
    {
        /// <summary>
        /// Attempts to parse a magical string from a dot operator string
        /// An an optional parameter will also be extracted if potentially available
        /// </summary>
        /// <param name="input">A user input for parsing</param>
        /// <param name="result">A result if successful, otherwise null</param>
        /// <returns>Success of parse</returns>
        public bool TryParse(string input, out MagicParserResult result)
        {
            // Null or empty input fails before the stored result is touched.
            if(string.IsNullOrEmpty(input))
            {
                result = null;
                return false;
            }

            //Split the input into delimited sections
            string[] segments = input.Split(magicDelimiter);
            // The segment count picks the form: 1 is member, 2 is script.member, 3 is
            // object.script.member. Four or more fail. Empty segments are kept, so "Foo." parses
            // as script "Foo" with an empty member. A name containing a dot cannot be addressed.
            if(!ProcessSegments(segments))
            {
                result = null;
                return false;
            }

            // Every successful parse creates a new result, so instances handed out earlier are not
            // changed later.
            result = this.result;
            return true;
        }

        private bool ProcessSegments(string[] segments)
        {
            switch(segments.Length)
            {
                case 1:
                    result = new MagicParserResult(segments[0]);
                    return true;
                case 2:
                    result = new MagicParserResult(segments[0], segments[1]);
                    return true;
                case 3:
                    result = new MagicParserResult(segments[0], segments[1], segments[2]);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The dot operator delimiter we want to split
        /// </summary>
        const char magicDelimiter = '.';

        /// <summary>
        /// The magical parser result
        /// </summary>
        private MagicParserResult result;
    }
}
