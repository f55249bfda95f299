/*
 * Packs a date into one 16-bit dongle cell and unpacks it again. The day sits in bits 15–11, the
 * month in bits 10–7, and the years after 2000 in bits 6–0. A zero cell means the dongle never
 * expires.
 */
using System;

namespace Dranoro.Supervisor.Core.Licensing.Sentinel.SuperPro
{
    /// <summary>
    ///     Dongle data adapter, provides the bit masks to convert values to and from the
    ///     complex dongle storage format.
    /// </summary>
    internal static class DongleDateTimeAdapter
    {
        public const UInt16 DAY_MSB = 15;
        public const UInt16 DAY_LSB = 11;
        public const UInt16 MONTH_MSB = 10;
        public const UInt16 MONTH_LSB = 7;
        public const UInt16 YEAR_MSB = 6;
        public const UInt16 YEAR_LSB = 0;
        public const UInt16 YEAR_BIAS = 2000;
        public const UInt16 NEVER_EXPIRES = 0;

        public static UInt16 ToDongleCell(DateTime date)
        {
            // For 15 March 2024: 15<<11 is 30720, 3<<7 is 384 and 2024−2000 is 24, giving 31128.
            // The year field can hold offsets 0 to 127.
            return (UInt16)((date.Day << DAY_LSB) | (date.Month << MONTH_LSB) | (date.Year - YEAR_BIAS));
        }

        public static DateTime FromDongleCell(UInt16 cell)
        {
            // Represent NEVER_EXPIRES as DateTime.MaxValue
            if (cell == NEVER_EXPIRES)
            {
                return DateTime.MaxValue;
            }

            var day = GetBitsFromValue(cell, DAY_MSB, DAY_LSB);
            var month = GetBitsFromValue(cell, MONTH_MSB, MONTH_LSB);
            var year = (UInt16)(GetBitsFromValue(cell, YEAR_MSB, YEAR_LSB) + YEAR_BIAS);

            return new DateTime(year, month, day);
        }

        #region Helpers

        private static UInt16 GetBitsFromValue(UInt16 value, UInt16 msb, UInt16 lsb)
        {
            // ~(-1 << width) gives a mask of that many low one-bits; a width of 5, as for the day,
            // gives 0x1F.
            return (UInt16)((value >> lsb) & ~(-1 << (msb - lsb + 1)));
        }

        #endregion
    }
}
