/*
 * Lists the files the bin folder must hold, with each file name in column 0 and its SHA-256 hex
 * digest in column 1.
 */
using System.Collections.Generic;

internal static class Files
{
    /// <summary>
    /// Adding a row makes that file both allowed and required.
    /// </summary>
    public static string[,] List =
    {
        { "d3dcompiler_47.dll", "7d0d1290382ea0e44a3178446a0c202696237e27dbb5f8f0827691092b8f2228" },
        { "data.zip", "3673f816815e99331dea45353850039efc881076d5b3c6bc9a35e22fa0ef429e" },
        { "libEGL.dll", "c5a1a7b95b94eab58340a131e47f0f05f820761d02da63e31b73f76fc696588f" },
        { "libGLESv2.dll", "7a75735bbcb6df9ee2ab17a79e125bee28939e76eb1d3f7586201b63a90d1c86" },
        { "otclient_dx.exe", "b1abccb8e5e43afd4dce5abaaec217dee4751c67d590a8f493cd9fbe57d766ae" },
        { "otclient_gl.exe", "4fe15929fb412362841ee13ec87bb5993e127742fd7111b8a5087e60be7716dd" }
    };
}
