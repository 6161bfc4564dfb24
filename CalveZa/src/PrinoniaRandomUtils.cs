/*
 * Produces random uppercase strings, digit strings, phone numbers made of a fixed prefix plus
 * random digits, and bounded integers. Each call creates its own Random.
 */
using System;

namespace CalveZa
{
    public class PrinoniaRandomUtils
    {

        public static string RandomUpperCase(int digit)
        {
            string randomString = "";
            char ch;
            Random rnd = new Random();
            for (int i = 0; i < digit; i++)
            {
                // The upper bound is exclusive, so codes run from 65 to 90, 'A' to 'Z'. A digit of
                // zero or less returns an empty string.
                ch = Convert.ToChar(rnd.Next(65, 91));
                randomString = randomString + ch;
            }
            return randomString;
        }

        public static string RandomNumber(int digit)
        {
            string randomString = "";
            char ch;
            int intZero = Convert.ToInt32('0');
            Random rnd = new Random();
            for (int i = 0; i < digit; i++)
            {
                // '0' is 48, so codes run from 48 to 57, the characters '0' to '9'.
                ch = Convert.ToChar(rnd.Next(intZero, intZero + 10));
                randomString = randomString + ch;
            }
            return randomString;
        }

        public static string RandomPhoneNumber(string countryCode, string areaCode, int digit)
        {
            return countryCode + areaCode + RandomNumber(digit);
        }

        public static int RandomInt(int min, int max)
        {
            Random rnd = new Random();
            // max is exclusive. If min exceeds max, Next throws ArgumentOutOfRangeException.
            return rnd.Next(min, max);
        }
    }
}
