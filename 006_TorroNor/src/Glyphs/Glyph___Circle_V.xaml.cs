/*
 * Code-behind for a vector icon control whose only settable input is a string Color dependency
 * property.
 */
using System.Windows.Controls;
using System.Windows;

namespace TorroNor.Glyphs
{
    /// <summary>
    /// Auto Generated blend file for resusable Vector Icon
    /// </summary>
    public partial class Glyph___Circle_V : UserControl
    {
        public Glyph___Circle_V()
        {
            InitializeComponent();
            // Setting DataContext to the control itself makes source-less bindings in its markup
            // resolve against its own properties.
            this.DataContext = this;
        }
	
        /// <summary>
        /// Registered without metadata, so Color is null until a caller or style assigns it.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = 
           DependencyProperty.Register("Color", typeof(string), typeof(Glyph___Circle_V));
        public string Color {
           get {return (string)GetValue(ColorProperty);}
           set {SetValue(ColorProperty, value);}
        }
	}
}
