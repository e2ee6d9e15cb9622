/*
 * Converts a byte to enum type T with Enum.ToObject, even when no member has that value.
 */
using System;

namespace Syvevia.Utils
{
    public static class UEnum
    {
        public static T ToEnum<T>(byte number)
        {
            return (T)Enum.ToObject(typeof(T), number);
        }
    }
}
