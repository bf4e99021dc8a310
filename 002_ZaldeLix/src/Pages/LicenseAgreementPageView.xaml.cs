/*
 * Supports the license view with two pieces. A converter picks the license file URI for a language
 * from a map. An attached RtfUri property loads the RTF found at a URI into a RichTextBox,
 * rebuilding the box's document whenever the URI changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.IO;
using System.IO.Packaging;

namespace ZaldeLix.Pages
{
    /// <summary>
    /// Interaction logic for LicenseAgreementPageView.xaml
    /// </summary>
    public partial class LicenseAgreementPageView : System.Windows.Controls.UserControl
    {
        public LicenseAgreementPageView()
        {
            InitializeComponent();
        }
    }

    public class LicenseFileUriRetriever : IMultiValueConverter
    {
        /// <summary>
        /// Expects values[0] to be the language-to-URI map and values[1] the language code; e.g. a
        /// map with en and de plus "fr" returns the en URI. Fewer than two values or the wrong
        /// types give UnsetValue. uris["en"] is evaluated before the lookup, so a map without "en"
        /// throws even when the requested code is present.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values is { Length: >= 1 } && values[0] is Dictionary<string, Uri> uris &&
                values[1..] is { Length: >= 1 } vs && vs[0] is string s) return uris.GetValueOrDefault(s, uris["en"]);
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Conversion is one-way; writing back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class RichTextBoxTextProvider : DependencyObject
    {
        public static readonly DependencyProperty RtfUriProperty = DependencyProperty.RegisterAttached("RtfUri", typeof(Uri), typeof(RichTextBoxTextProvider), new FrameworkPropertyMetadata()
        {
            BindsTwoWayByDefault = false,
            PropertyChangedCallback = (DependencyObject obj, DependencyPropertyChangedEventArgs e) =>
            {
                // The callback casts without a check, so the property may only be attached to a
                // RichTextBox.
                RichTextBox box = (RichTextBox)obj;
                Uri rtfFile = GetRtfUri(box);

                var document = new FlowDocument();
                TextRange tr = new TextRange(document.ContentStart, document.ContentEnd);

                //Neccessary for using the Framework Pack Uri format and Application.GetResourceStream
                if (!UriParser.IsKnownScheme("pack")) _ = PackUriHelper.UriSchemePack;
                
                // A found resource is read as RTF and its stream disposed afterwards; a null URI
                // or no stream shows a plain-text "Missing Resource" line with the URI instead.
                if (rtfFile is not null && Application.GetResourceStream(rtfFile) is {} streamResourceInfo)
                    using (streamResourceInfo.Stream)
                        tr.Load(streamResourceInfo.Stream, DataFormats.Rtf);
                else
                    tr.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes($"Missing Resource {rtfFile}")), DataFormats.Text);
                
                // A fresh document replaces the old one on every change, so earlier content is
                // never mixed in.
                box.Document = document;
            }
        });

        public static Uri GetRtfUri(DependencyObject obj)
        {
            return (Uri)obj.GetValue(RtfUriProperty);
        }

        public static void SetRtfUri(DependencyObject obj, Uri value)
        {
            obj.SetValue(RtfUriProperty, value);
        }
    }
}
