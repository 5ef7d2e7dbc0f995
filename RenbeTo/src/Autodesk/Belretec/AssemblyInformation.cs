namespace Autodesk.Belretec
{
    /// <summary>
    /// Build constants. Both version strings must be updated together.
    /// </summary>
    internal class AssemblyInformation
    {
        public const string BuildTag =
    "C3D-DataTranslator/civil-engineering-data-translator/master_154.0";
        public const string Comments = "";
        public const string CompanyName =
    "Autodesk, Inc.";
        public const string ProductName =
    "Autodesk Civil Engineering Data Translator";
        public const string ProductVersion =
    "1.1.154.0";
        public const string LegalTrademarks = "";
        public const string CopyrightNotice =
    "©Autodesk, Inc. 1998-2021. All rights reserved.";
        public const string FileVersion = "1.1.154.0";
    }
}
