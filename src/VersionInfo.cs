/*
 * Holds two internal version strings: the assembly's and a compatible version.
 */
using System.Windows;

internal class VersionInfo
{
    internal const string AssemblyVersion = "6.7.0.0";
    internal const string CompatibleVersion = "5.7.0";
}
