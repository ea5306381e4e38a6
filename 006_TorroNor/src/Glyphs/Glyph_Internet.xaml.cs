/*
 * Code-behind for a vector icon control whose one input is the string dependency property Color.
 */
using System.Windows.Controls;
using System.Windows;

namespace TorroNor.Glyphs
{
    /// <summary>
    /// Auto Generated blend file for resusable Vector Icon
    /// </summary>
    public partial class Glyph_Internet : UserControl
    {
        public Glyph_Internet()
        {
            InitializeComponent();
            // Source-less bindings in this control's markup resolve against the control itself
            // because of this assignment.
            this.DataContext = this;
        }
	
        /// <summary>
        /// Registered with no property metadata, so the initial Color value is null.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = 
           DependencyProperty.Register("Color", typeof(string), typeof(Glyph_Internet));
        public string Color {
           get {return (string)GetValue(ColorProperty);}
           set {SetValue(ColorProperty, value);}
        }
	}
}
