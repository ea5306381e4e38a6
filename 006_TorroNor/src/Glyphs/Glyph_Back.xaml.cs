/*
 * Code-behind for a vector icon control that exposes one string dependency property, Color, for
 * styling.
 */
using System.Windows.Controls;
using System.Windows;

namespace TorroNor.Glyphs
{
    /// <summary>
    /// Auto Generated blend file for resusable Vector Icon
    /// </summary>
    public partial class Glyph_Back : UserControl
    {
        public Glyph_Back()
        {
            InitializeComponent();
            // Pointing DataContext at the control lets source-less bindings in its markup read its
            // own properties.
            this.DataContext = this;
        }
	
        /// <summary>
        /// No default is supplied at registration, so Color reads as null until assigned.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = 
           DependencyProperty.Register("Color", typeof(string), typeof(Glyph_Back));
        public string Color {
           get {return (string)GetValue(ColorProperty);}
           set {SetValue(ColorProperty, value);}
        }
	}
}
