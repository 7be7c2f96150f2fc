/*
 * Holds an initialized flag; Initialize and both constructors are empty, and NoInlining keeps each
 * one as a real call.
 */
using System.Runtime.CompilerServices;

namespace RuntimeSupport;

public class RuntimeInitializer
{
    private static bool initialized;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public RuntimeInitializer()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static RuntimeInitializer()
    {
    }
}
