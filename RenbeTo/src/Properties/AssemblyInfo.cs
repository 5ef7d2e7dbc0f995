using System.Reflection;
using Autodesk.Belretec;

[assembly: AssemblyCompany(AssemblyInformation.CompanyName)]
[assembly: AssemblyProduct(AssemblyInformation.ProductName)]
[assembly: AssemblyVersion(AssemblyInformation.ProductVersion)]
[assembly: AssemblyFileVersion(AssemblyInformation.FileVersion)]
[assembly: AssemblyCopyright(AssemblyInformation.CopyrightNotice)]
[assembly: AssemblyTrademark(AssemblyInformation.LegalTrademarks)]
