/*
 * Lets XAML font-family strings be parsed by a converter that first builds the font with the
 * standard WPF FontFamilyConverter and then test-draws sample text with it. A font whose drawing
 * throws is replaced by the system message font. The subclass only forwards its constructors and
 * carries the converter and serializer attributes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Markup;

namespace Ixtelin.Theme
{
    [Localizability(LocalizationCategory.Font)]
	[TypeConverter(typeof(IxtelinFontFamilyConverter))]
	[ValueSerializer(typeof(FontFamilyValueSerializer))]
	public class IxtelinFontFamily : FontFamily
	{
		public IxtelinFontFamily() : base() { }

		public IxtelinFontFamily(String familyName) : base(familyName) { }

		public IxtelinFontFamily(Uri baseUri, String familyName) : base(baseUri, familyName) { }
	}

	public class IxtelinFontFamilyConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return _innerConverter.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return _innerConverter.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
		{			
			FontFamily font = _innerConverter.ConvertFrom(context, culture, value) as FontFamily;
			// A null inner result is passed back unchanged, skipping the render check.
			if (font == null)
				return font;

			bool success = CheckFont(font);
			if (success)
				return font;
			else
				return SystemFonts.MessageFontFamily;
		}

		/// <summary>
		/// Conversion back to text is delegated without any check.
		/// </summary>
		public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, Type destinationType)
		{
			return _innerConverter.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Draws "ABC123" at 32 units into a throwaway visual using the family's first typeface.
		/// Any exception, including First() on a family with no typefaces, yields false.
		/// </summary>
		static bool CheckFont(FontFamily font)
		{
			string text = "ABC123";
			int emSize = 32;

			try
			{
				DrawingVisual visual = new DrawingVisual();
				using (DrawingContext dc = visual.RenderOpen())
				{
					FormattedText fText = new FormattedText(text, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, font.GetTypefaces().First(), emSize, Brushes.Black);
					dc.DrawText(fText, new Point());
				}				
			}
			catch
			{
				return false;
			}

			return true;
		}

		private FontFamilyConverter _innerConverter = new FontFamilyConverter();
    }
}
