/*
 * A text-formatting panel whose properties read and write font, size, colour, alignment and bold,
 * italic and underline directly on its child controls, with no separate backing fields. The
 * constructor fills the size list from a fixed table and the font list from the installed system
 * fonts, then selects the first entry of each. Control events pass through NotifyPropertyChanged,
 * which raises PropertyChanged with the matching property name so listeners can read the new value
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace SylaTra
{
    public partial class TextOption: UserControl, INotifyPropertyChanged 
    {
        // Allowed font-size values for selection by the user
        private static readonly int[] UsedFontSizes =
            new int[] { 3, 4, 5, 6, 7, 8, 9, 10, 12, 14, 16, 18, 20, 24, 28, 32, 40, 48, 56, 72 };

        #region Properties

        /// <summary>
        /// Gets/sets current selected font
        /// </summary>
        public FontFamily TextFont
        {
            // Returns null when nothing is selected or the selection is not a FontFamilyListItem.
            get
            {
                FontFamilyListItem ffItem = FontCombobox.SelectedItem as FontFamilyListItem;
                return ffItem != null ? ffItem.FontFamily : null;
            }
            set
            {
                foreach (var item in FontCombobox.Items)
                {
                    FontFamilyListItem ffItem = item as FontFamilyListItem;
                    // Each item is compared with FontFamily.Equals; the first match is selected
                    // and the search stops there.
                    if ((ffItem != null) && ffItem.FontFamily.Equals(value))
                    {
                        FontCombobox.SelectedItem = ffItem;
                        return;
                    }
                }

                // Any value not found in the list, including null, falls back to the first font in
                // sorted order.
                FontCombobox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Gets/sets selected text font size
        /// </summary>
        public int TextSize
        {
            get
            {
                FontSizeListItem sizeItem = SizeCombobox.SelectedItem as FontSizeListItem;
                // Returns 0 when no size is selected, a value that cannot be confused with a real
                // size because the table starts at 3.
                return sizeItem != null ? sizeItem.Value() : 0;
            }
            set
            {
                // Assigns a newly built item rather than one taken from the list, so whether it
                // shows as selected depends on how FontSizeListItem compares with the items added
                // in the constructor.
                SizeCombobox.SelectedItem = new FontSizeListItem(value);
            }
        }

        /// <summary>
        /// Gets/sets foreground color of button
        /// </summary>
        public System.Windows.Media.Color TextColor
        {
            // Returns the picker's colour including its alpha, which ColBtn_Click keeps when a
            // swatch is chosen.
            get { return ColorPicker.SelectedColor; }
            set { ColorPicker.SelectedColor = value; }
        }

        /// <summary>
        /// Gets/sets current alignment - 1=left, 2=center, 3=right, 4=justified
        /// </summary>
        public int Align
        {
            get
            {
                // Checks justified first, then right, then centre, and falls back to 1 (left) when
                // none is checked; for example, only AlignCenterBtn checked gives 2.
                return AlignEndsBtn.IsChecked == true ? 4 :
                       AlignRightBtn.IsChecked == true ? 3 :
                       AlignCenterBtn.IsChecked == true ? 2 : 1;
            }
            set
            {
                // Any value outside 2 to 4, such as 0 or 7, selects left alignment.
                if (value == 4) AlignEndsBtn.IsChecked = true;
                else if (value == 3) AlignRightBtn.IsChecked = true;
                else if (value == 2) AlignCenterBtn.IsChecked = true;
                else AlignLeftBtn.IsChecked = true;
            }
        }

        /// <summary>
        /// Gets/sets checked status of bold button
        /// </summary>
        public bool IsBold
        {
            // IsChecked is a nullable bool, so comparing it with true turns both false and the
            // indeterminate null into false.
            get { return BoldBtn.IsChecked == true; }
            set { BoldBtn.IsChecked = value; }
        }

        /// <summary>
        /// Gets/sets checked status of italic button
        /// </summary>
        public bool IsItalic
        {
            get { return ItalicBtn.IsChecked == true; }
            set { ItalicBtn.IsChecked = value; }
        }

        /// <summary>
        /// Gets/sets checked status of underline button
        /// </summary>
        public bool IsUnderLine
        {
            get { return UnderLnBtn.IsChecked == true; }
            set { UnderLnBtn.IsChecked = value; }
        }

        #endregion Properties


        /// <summary>
        /// Constructor
        /// </summary>
        public TextOption()
        {
            InitializeComponent();

            // Left alignment is the starting state.
            AlignLeftBtn.IsChecked = true;

            // Build font-sizes combo box
            foreach (int size in UsedFontSizes)
            {
                // Items are added in table order, ascending from 3 to 72, so index 0 is size 3.
                SizeCombobox.Items.Add(new FontSizeListItem(size));
            }

            InitializeFontFamilyList();

            // The panel starts at size 3 and at the first font in sorted order.
            SizeCombobox.SelectedIndex = 0;
            FontCombobox.SelectedIndex = 0;

        }


        /// <summary>
        /// Sets up font-families combo-box
        /// </summary>
        private void InitializeFontFamilyList()
        {
            ICollection<FontFamily> systemFamilies = Fonts.SystemFontFamilies;
            // The array is sized from the collection count and filled through the running index,
            // so every slot holds an item before sorting.
            var families = new FontFamilyListItem[systemFamilies.Count];
            int i = 0;

            foreach (FontFamily family in systemFamilies)
            {
                families[i++] = new FontFamilyListItem(family);
            }

            // The display order comes from the way FontFamilyListItem compares itself with other
            // items.
            Array.Sort(families);

            // Items are added only after sorting, so the combo box lists them in sorted order.
            foreach (var family in families)
            {
                FontCombobox.Items.Add(family);
            }
        }



        #region Events

        /// <summary>
        /// An event to indicate a property value has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name and does nothing when no handler is
        /// attached.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }


        private void SizeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NotifyPropertyChanged("TextSize");
        }


        private void FontSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NotifyPropertyChanged("TextFont");
        }

        private void ColBtn_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                // Swatch buttons carry their colour in their Background, so a button without a
                // solid brush changes nothing.
                SolidColorBrush swatchBrush = button.Background as SolidColorBrush;
                if (swatchBrush != null)
                {
                    // Takes red, green and blue from the swatch but keeps the picker's current
                    // alpha; for example, alpha 128 with a pure red swatch gives (128, 255, 0, 0).
                    ColorPicker.SelectedColor = System.Windows.Media.Color.FromArgb(ColorPicker.SelectedColor.A, swatchBrush.Color.R, swatchBrush.Color.G, swatchBrush.Color.B);
                    ColorBtn.Foreground = new SolidColorBrush(ColorPicker.SelectedColor);
                    NotifyPropertyChanged("TextColor");
                }
            }
            // Marks the click as handled whether or not a colour was applied, so it does not
            // bubble further up the element tree.
            e.Handled = true;
        }




        private void ColorPicker_SelectedColorChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            // Recolours ColorBtn's text to preview the chosen colour, then reports TextColor as
            // changed.
            ColorBtn.Foreground = new SolidColorBrush(ColorPicker.SelectedColor);
            NotifyPropertyChanged("TextColor");
        }



        private void AlignEndsBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Unchecks the other three alignment buttons so that at most one stays checked and
            // Align's priority order never has to choose between two.
            AlignCenterBtn.IsChecked = false;
            AlignLeftBtn.IsChecked = false;
            AlignRightBtn.IsChecked = false;
            NotifyPropertyChanged("Align");
        }

        private void AlignRightBtn_Checked(object sender, RoutedEventArgs e)
        {
            AlignCenterBtn.IsChecked = false;
            AlignLeftBtn.IsChecked = false;
            AlignEndsBtn.IsChecked = false;
            NotifyPropertyChanged("Align");
        }

        private void AlignCenterBtn_Checked(object sender, RoutedEventArgs e)
        {
            AlignLeftBtn.IsChecked = false;
            AlignRightBtn.IsChecked = false;
            AlignEndsBtn.IsChecked = false;
            NotifyPropertyChanged("Align");
        }

        private void AlignLeftBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Follows the same exclusivity rule as the other alignment handlers; Align reports 1
            // in this state.
            AlignCenterBtn.IsChecked = false;
            AlignRightBtn.IsChecked = false;
            AlignEndsBtn.IsChecked = false;
            NotifyPropertyChanged("Align");
        }

        private void UnderLnBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Both Checked and Unchecked notify, so listeners see every toggle of underline, and
            // bold and italic follow the same pattern.
            NotifyPropertyChanged("IsUnderLine");
        }

        private void ItalicBtn_Checked(object sender, RoutedEventArgs e)
        {
            NotifyPropertyChanged("IsItalic");
        }

        private void BoldBtn_Checked(object sender, RoutedEventArgs e)
        {
            NotifyPropertyChanged("IsBold");
        }




        /// <summary>
        /// Reports underline being turned off, pairing with UnderLnBtn_Checked.
        /// </summary>
        private void UnderLnBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            NotifyPropertyChanged("IsUnderLine");
        }

        private void ItalicBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            NotifyPropertyChanged("IsItalic");
        }

        private void BoldBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            NotifyPropertyChanged("IsBold");
        }

        #endregion Events
    }
}
