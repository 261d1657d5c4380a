/*
 * The module initializer forces the embedded-assembly resolver to be registered before other code
 * runs. DecodeString turns a char sequence back into text with a chained XOR.
 */
using System.IO.Compression;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

internal class Module
{
    [ModuleInitializer]
    internal static void Initialize()
    {
        RuntimeHelpers.RunClassConstructor(typeof(EmbeddedAssemblyLoader).TypeHandle);
    }

    /// <summary>
    /// Joins each pair of chars into one 16-bit value, taking the low byte of the first and the
    /// second shifted left by 8. It XORs that value with c, and the joined value becomes the next
    /// c. The output is half the input length, and the result is interned.
    /// </summary>
    internal static string DecodeString(string str, int c)
    {
        char[] array2 = str.ToCharArray();
        char[] array3 = new char[str.Length >> 1];
        int i = 0;
        int num = 0;
        while (i < array3.Length)
        {
            array2[num] = (char)(array2[num] & 255 | array2[num + 1] << 8);
            array3[i] = (char)(array2[num] ^ c);
            c = array2[num];
            i++;
            num += 2;
        }
        return string.Intern(new string(array3));
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declares the attribute locally so the compiler recognises [ModuleInitializer] on Initialize.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
