using System.Windows;
using System.Windows.Controls;

namespace FFT.Extended
{
    /// <summary>
    /// A column definition that includes a 'Visible' (i.e. Display:none) behavior.
    /// </summary>
    public class ColumnDefinitionExtended : ColumnDefinition
    {
        /// <summary>
        /// Property for the visible attribute.
        /// </summary>
        public static DependencyProperty VisibleProperty;

        /// <summary>
        /// Getter/setter for the DependencyProperty Visible.
        /// </summary>
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        
        static ColumnDefinitionExtended()
        {
            // Visible defaults to true, and every change to it coerces Width again.
            VisibleProperty = DependencyProperty.Register(
                name:"Visible",
                propertyType:typeof(bool),
                ownerType:typeof (ColumnDefinitionExtended),
                typeMetadata: new PropertyMetadata (
                    defaultValue: true, 
                    propertyChangedCallback: OnVisibleChanged)
                );

            // Overriding Width metadata is what attaches the coerce callback for this type. The
            // default stays one star.
            ColumnDefinition.WidthProperty.OverrideMetadata(
                typeof (ColumnDefinitionExtended),
                new FrameworkPropertyMetadata
                {
                    DefaultValue = new GridLength(1, GridUnitType.Star),
                    CoerceValueCallback = CoerceWidth
                });
        }

        /// <summary>
        /// Set the DependencyProperty for Visible.
        /// </summary>
        public static void SetVisible (DependencyObject obj, bool nVisible)
        {
            obj.SetValue(VisibleProperty,nVisible);
        }

        /// <summary>
        /// Retrieve the value of DependencyProperty for Visible.
        /// </summary>
        /// <param name="obj">Object to access - must be a ColumnDefinition!</param>
        /// <returns>True if visible</returns>
        public static bool GetVisible(DependencyObject obj)
        {
            return (bool) obj.GetValue(VisibleProperty);
        }
        
        /// <summary>
        /// Changing Visible does not touch Width itself, so coercion must be run again here.
        /// </summary>
        private static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            obj.CoerceValue(ColumnDefinition.WidthProperty);
        }

        /// <summary>
        /// While hidden, the width is forced to zero. The set Width remains the base value and
        /// comes back when Visible is true again. This runs only for this type, so the cast holds.
        /// </summary>
        private static object CoerceWidth (DependencyObject obj, object nValue)
        {
            if (!((ColumnDefinitionExtended) obj).Visible)
            {
                return new GridLength(0);
            }
            return nValue;
        }
    }// ColumnDefinitionExtended
}// namespace
