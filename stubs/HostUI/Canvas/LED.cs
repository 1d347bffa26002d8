// Stand-in for the host UI's LED attached properties, set in XAML on the studio canvas and its paths.
using System.Windows;

namespace Ixtelin.Synapse3.CustomProperties
{
    public static class LED
    {
        public static readonly DependencyProperty ProductId = Register("ProductId", typeof(int), 0);
        public static readonly DependencyProperty ProductType = Register("ProductType", typeof(int), 0);
        public static readonly DependencyProperty ProductHandle = Register("ProductHandle", typeof(long), 0L);
        public static readonly DependencyProperty ProductName = Register("ProductName", typeof(string), string.Empty);
        public static readonly DependencyProperty EditionID = Register("EditionID", typeof(int), 0);
        public static readonly DependencyProperty StripNumber = Register("StripNumber", typeof(int), 0);
        public static readonly DependencyProperty ChromaRegionId = Register("ChromaRegionId", typeof(uint), 0u);
        public static readonly DependencyProperty IsParentCanvas = Register("IsParentCanvas", typeof(bool), false);
        public static readonly DependencyProperty TagNumber = Register("TagNumber", typeof(int), 0);
        public static readonly DependencyProperty IsLEDProperty = Register("IsLED", typeof(bool), false);
        public static readonly DependencyProperty Row = Register("Row", typeof(int), 0);
        public static readonly DependencyProperty Column = Register("Column", typeof(int), 0);
        public static readonly DependencyProperty IsSelectedProperty = Register("IsSelected", typeof(bool), false);
        public static readonly DependencyProperty IsMapped = Register("IsMapped", typeof(bool), false);
        public static readonly DependencyProperty IsControlPressed = Register("IsControlPressed", typeof(bool), false);
        public static readonly DependencyProperty CTRl_Selected = Register("CTRl_Selected", typeof(bool), false);
        public static readonly DependencyProperty IsPartofSelection = Register("IsPartofSelection", typeof(bool), false);
        public static readonly DependencyProperty DefaultLEDMask = Register("DefaultLEDMask", typeof(bool), false);
        /// <summary>
        /// The effect on an LED; the empty string marks "no effect".
        /// </summary>
        public static readonly DependencyProperty CurrentEffect = Register("CurrentEffect", typeof(object), string.Empty);

        private static DependencyProperty Register(string name, System.Type type, object defaultValue)
        {
            return DependencyProperty.RegisterAttached(name, type, typeof(LED), new PropertyMetadata(defaultValue));
        }

        public static int GetProductId(DependencyObject d) { return (int)d.GetValue(ProductId); }
        public static void SetProductId(DependencyObject d, int value) { d.SetValue(ProductId, value); }
        public static int GetProductType(DependencyObject d) { return (int)d.GetValue(ProductType); }
        public static void SetProductType(DependencyObject d, int value) { d.SetValue(ProductType, value); }
        public static bool GetIsParentCanvas(DependencyObject d) { return (bool)d.GetValue(IsParentCanvas); }
        public static void SetIsParentCanvas(DependencyObject d, bool value) { d.SetValue(IsParentCanvas, value); }
        public static int GetTagNumber(DependencyObject d) { return (int)d.GetValue(TagNumber); }
        public static void SetTagNumber(DependencyObject d, int value) { d.SetValue(TagNumber, value); }
        public static bool GetIsLED(DependencyObject d) { return (bool)d.GetValue(IsLEDProperty); }
        public static void SetIsLED(DependencyObject d, bool value) { d.SetValue(IsLEDProperty, value); }
        public static int GetRow(DependencyObject d) { return (int)d.GetValue(Row); }
        public static void SetRow(DependencyObject d, int value) { d.SetValue(Row, value); }
        public static int GetColumn(DependencyObject d) { return (int)d.GetValue(Column); }
        public static void SetColumn(DependencyObject d, int value) { d.SetValue(Column, value); }
    }
}
