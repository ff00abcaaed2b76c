using System.Windows;
using System.Windows.Controls;

namespace FFT.Extended
{
    /// <summary>
    /// Row definition with an added Visible property.
    /// </summary>
    public class RowDefinitionExtended : RowDefinition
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
        
        static RowDefinitionExtended()
        {
            // Visible defaults to true, and every change to it coerces Height again.
            VisibleProperty = DependencyProperty.Register(
                name:"Visible",
                propertyType:typeof(bool),
                ownerType:typeof (RowDefinitionExtended),
                typeMetadata: new PropertyMetadata (
                    defaultValue: true, 
                    propertyChangedCallback: OnVisibleChanged)
                );

            // Overriding Height metadata attaches the coerce callback for this type. The default
            // stays one star.
            HeightProperty.OverrideMetadata(
                typeof (RowDefinitionExtended),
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
        /// <param name="obj">Object to access - must be a RowDefinition!</param>
        /// <returns>True if visible</returns>
        public static bool GetVisible(DependencyObject obj)
        {
            return (bool) obj.GetValue(VisibleProperty);
        }
        
        /// <summary>
        /// Changing Visible does not touch Height, so coercion must be run again here.
        /// </summary>
        private static void OnVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            obj.CoerceValue(HeightProperty);
        }

        /// <summary>
        /// While hidden, the height is forced to zero. The set Height returns when Visible is true
        /// again. This runs only for this type, so the cast holds.
        /// </summary>
        private static object CoerceWidth (DependencyObject obj, object nValue)
        {
            if (!((RowDefinitionExtended) obj).Visible)
            {
                return new GridLength(0);
            }
            return nValue;
        }
    }// RowDefinitionExtended
}// namespace
