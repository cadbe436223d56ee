/*
 * Chainable wrapper around StringBuilder whose AppendLine places the line break before the new
 * text instead of after it. Joined lines therefore end without a trailing newline.
 */
using System.Linq;
using System.Text;

namespace TalsaTix.Classes
{
    public class MyStringBuilder
    {
        #region #### CONSTRUCTORS ##############################################
        public MyStringBuilder()
        {
            _sb = new StringBuilder();
        }
        #endregion ################################################# CONSTRUCTORS #

        #region #### PRIVATE ###################################################
        StringBuilder _sb;
        #endregion ################################################## PRIVATE #

        #region #### SPECIAL #####################################################
        /// <summary>
        /// The break is added only when the content so far is non-empty, so
        /// AppendLine("a").AppendLine("b") yields "a", Environment.NewLine, "b". A null or empty
        /// first value leaves the content empty, so the next call still adds no break. Each call
        /// converts the whole content to a string to make this test.
        /// </summary>
        public MyStringBuilder AppendLine(string value)
        {
            string s = _sb.ToString();
            if (!string.IsNullOrEmpty(s))
                _sb.AppendLine();
            _sb.Append(value);
            return this;
        }
        public MyStringBuilder Append(string value)
        {
            _sb.Append(value);
            return this;
        }

        public MyStringBuilder AppendFormat(string format, params object[] args)
        {
            _sb.AppendFormat(format, args);
            return this;
        }

        public MyStringBuilder Clear()
        {
            _sb.Clear();
            return this;
        }

        public override string ToString()
        {
            return _sb.ToString();
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when the range runs past the end of the content.
        /// </summary>
        public string ToString(int startIndex, int length)
        {
            return _sb.ToString(startIndex, length);
        }
        #endregion ################################################## SPECIAL #
    }
}
