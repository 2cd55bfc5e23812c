using System;

namespace RenderClient.Control
{
    /// <summary>
    /// Options for the text box filter.
    /// </summary>
    [Flags]
    public enum TextBoxFilterOptions
    {
        /// <summary>
        /// Each value is its own power of two, so options can be combined with |. Each
        /// WithZeroLength variant is a separate bit from its base option.
        /// </summary>
        FilterOutIntegers = 1,
        FilterOutIntegersWithZeroLength = 2,
        FilterOutFloats = 4,
        FilterOutFloatsWithZeroLength = 8,
        FilterOutLetters = 16,
        FilterOutLettersWithZeroLength = 32,
        FilterOutDigits = 64,
        FilterOutDigitsWithZeroLength = 128,
        FilterOutControlCharaters = 256,
        FilterOutControlCharatersWithZeroLength = 512,
        FilterOutControlCharatersExceptNumeric = 1024,
        FilterOutControlCharatersExceptNumericWithZeroLength = 2048,
        FilterOutSpaces = 4096,
        FilterOutSpacesWithZeroLength = 8192,
        FilterOutPunctuation = 16384, 
        FilterOutPunctuationWithZeroLength = 32768,

        /// <summary>
        /// 无输入
        /// </summary>
        None      = 0,
        
        /// <summary>
        /// 数字
        /// </summary>
        Numeric   = 1 << 0, // 0001
        
        /// <summary>
        /// 字符
        /// </summary>
        Character = 1 << 1, // 0010
        
        /// <summary>
        /// 小数点
        /// </summary>
        Dot       = 1 << 2, // 0100
        
        /// <summary>
        /// 其他数字
        /// </summary>
        Other     = 1 << 3  // 1000
    }

    /// <summary>
    /// Helper methods for handling combinations of options.
    /// </summary>
    public static class TextBoxFilterOptionsExtension
    {
        /// <summary>
        /// Check whether a combined enum contains a certain item.
        /// </summary>
        /// <param name="allOptions">The combined enum options.</param>
        /// <param name="option">The option that needs to be checked.</param>
        /// <returns>A value indicating whether the combined enum contains the option.</returns>
        public static bool ContainsOption(this TextBoxFilterOptions allOptions, TextBoxFilterOptions option)
        {
            // True only when every bit of option is set. With FilterOutIntegers | FilterOutLetters
            // (17), asking for FilterOutLetters gives 17 & 16 == 16, so true. A combined option
            // needs all its bits, and 0 always returns true.
            return (allOptions & option) == option;
        }
    }
}
