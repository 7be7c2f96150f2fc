/*
 * Converts setting text to a bool, returning defaultValue when Convert.ToBoolean throws on text
 * other than "True" or "False".
 */
using System;

namespace WELROREN.Command.LJLogic
{
    public class CommonOperater
    {
        public bool GetBoolValue(string str, bool defaultValue = false)
        {
            try
            {
                // Case and surrounding whitespace are ignored, and null gives false rather than
                // defaultValue.
                return Convert.ToBoolean(str);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
