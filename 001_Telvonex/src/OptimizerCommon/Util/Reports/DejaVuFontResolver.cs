using System.ComponentModel;
using System.IO;
using PdfSharp.Fonts;

namespace Telvonex.OptimizerCommon.Util.Reports
{
	/// <summary>
	/// Gives PDFsharp every font the report asks for as DejaVu Sans, regular or bold, from Debian's
	/// fonts-dejavu-core package.
	/// </summary>
	internal class DejaVuFontResolver : IFontResolver
	{
		[Localizable(false)]
		private const string FontFolder = "/usr/share/fonts/truetype/dejavu/";

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
		}

		public byte[] GetFont(string faceName)
		{
			return File.ReadAllBytes(FontFolder + faceName + ".ttf");
		}
	}
}
