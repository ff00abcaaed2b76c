/*
 * Keeps the CSV delimiter and quote characters in one shared array. The Delimiter and Quote
 * properties read and write slots of that array, so subclasses see the change through
 * SpecialChars.
 */
namespace FFT
{
    public abstract class CsvFileCommon
    {
        /// <summary>
        /// Slot 0 is the delimiter and slot 1 the quote. The last two slots hold the line-break
        /// characters.
        /// </summary>
        protected char[] SpecialChars = { ',', '\"', '\r', '\n' };

        private const int DelimiterIndex = 0;
        private const int QuoteIndex = 1;

        public char Delimiter
        {
            get { return this.SpecialChars[DelimiterIndex]; }
            set { this.SpecialChars[DelimiterIndex] = value; }
        }

        public char Quote
        {
            get { return this.SpecialChars[QuoteIndex]; }
            set { this.SpecialChars[QuoteIndex] = value; }
        }
    }
}
