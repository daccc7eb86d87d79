/*
 * Code-behind for a four-box product key entry screen. Pasting a whole key spreads it over the
 * view model's Key1 to Key4, and typed text is kept to letters and digits. Focus moves forward as
 * each box fills and back on Backspace in an empty box. Paste handlers are attached on Loaded and
 * detached by Clean, which the view model reaches through CleanAction.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using MelraZo.Modules.Gamecaster.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;

namespace MelraZo.Modules.Gamecaster.Views
{
    [Export("Gamecaster_BuyPro")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BuyProView : UserControl
    {
        /// <summary>
        /// isPaste is true only while OnPaste writes the four keys, so TextChanged does not move
        /// focus during that write. isPaste1 stays set after the paste and makes tbKey1's next full
        /// change skip its focus jump once.
        /// </summary>
        private bool isPaste = false;//单个粘贴时查找焦点时屏蔽设置焦点事件
        private bool isPaste1 = false;//单个粘贴时查找焦点时屏蔽设置焦点事件
        private BuyProViewModel _vm;
        public BuyProView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public BuyProView(BuyProViewModel vm)
            : this()
        {
            // Handing Clean to the view model as CleanAction lets the view model side detach the
            // paste handlers.
            DataContext = _vm = vm;
            _vm.CleanAction = Clean;

            this.Loaded += BuyProView_Loaded;
        }

        private void BuyProView_Loaded(object sender, RoutedEventArgs e)
        {
            // One OnPaste handler serves all four boxes, so a full key pasted into any of them
            // fills all four.
            DataObject.AddPastingHandler(tbKey1, this.OnPaste);
            DataObject.AddPastingHandler(tbKey2, this.OnPaste);
            DataObject.AddPastingHandler(tbKey3, this.OnPaste);
            DataObject.AddPastingHandler(tbKey4, this.OnPaste);

            tbKey1.Focus();
        }

        private void Clean()
        {
            // Dropping the Loaded subscription too stops a later Loaded from attaching the paste
            // handlers again after cleanup.
            this.Loaded -= BuyProView_Loaded;

            DataObject.RemovePastingHandler(tbKey1, this.OnPaste);
            DataObject.RemovePastingHandler(tbKey2, this.OnPaste);
            DataObject.RemovePastingHandler(tbKey3, this.OnPaste);
            DataObject.RemovePastingHandler(tbKey4, this.OnPaste);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                return;
            }
            string str = (e.SourceDataObject.GetData(DataFormats.UnicodeText) as string).Trim();
            string pattern = @"^[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}-[A-Za-z0-9]{5}$";
            // Text that is not exactly the key shape is searched for an embedded key. The first
            // dash must sit at index 5 or later, with 18 characters from it onward. For example,
            // 'Key: ABCDE-FGHIJ-KLMNO-PQRST' has its dash at 10 and length 28, so Substring(5, 23)
            // gives the bare key.
            if (!Regex.IsMatch(str, pattern))
            {
                try
                {
                    int index = str.IndexOf("-");
                    if (index >= 5 && (str.Length >= (17 + index + 1)))
                    {
                        str = str.Substring(index - 5, 23);
                        if (!Regex.IsMatch(str, pattern))
                        {
                            // A cut-out piece that still fails the pattern returns without
                            // cancelling, so the box takes the paste as usual.
                            return;
                        }
                    }
                }
                catch
                {
                    return;
                }
            }
            isPaste = true;
            isPaste1 = true;

            // Text that skipped the dash or length test arrives here unchanged and is still split.
            // Only exactly four parts fill the keys, but the default paste is cancelled in every
            // case that gets this far.
            string[] strs = str.Split('-');
            if (strs.Length == 4 && _vm != null)
            {
                _vm.Key1 = strs[0];
                _vm.Key2 = strs[1];
                _vm.Key3 = strs[2];
                _vm.Key4 = strs[3];
                // With isPaste set, tbKey4's TextChanged moves the caret to the end instead of
                // focusing the confirm button.
                tbKey4.Focus();
            }
            e.CancelCommand();
            isPaste = false;
        }

        /// <summary>
        /// Hovering checks the button, which raises Checked and swaps the image without a click.
        /// </summary>
        private void RadioButton_MouseEnter(object sender, MouseEventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton != null)
            {
                radioButton.IsChecked = true;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton != null)
            {
                if (radioButton.IsChecked == true)
                {
                    if (radioButton.Tag != null)
                    {
                        string tag = radioButton.Tag.ToString();
                        // The Tag picks an image from this module's assembly resources; for
                        // example, Tag '2' loads Images/Gamecaster/Profeature_2.png.
                        string url = $@"/MelraZo.Modules.Gamecaster;component/Images/Gamecaster/Profeature_{tag}.png";
                        imgProFeature.Source = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A failure to start explorer.exe is swallowed, so the click does nothing rather than
            // throw.
            try
            {
                Process.Start("explorer.exe", "http://www.vendor.example/cortex/gamecaster/buy");
            }
            catch 
            { 

            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start("explorer.exe", e.Uri.ToString());
            }
            catch
            {

            }
        }

        private void tbKey_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            // Backspace in an empty box moves focus to the end of the previous box's text. The key
            // is marked handled for every box, so in tbKey1 it is simply swallowed.
            if (textbox.Text.Length == 0 && e.Key == Key.Back)
            {
                var name = textbox.Name;
                switch (name)
                {
                    case "tbKey1":
                        break;
                    case "tbKey2":
                        tbKey1.Focus();
                        tbKey1.SelectionStart = tbKey1.Text.Length;
                        break;
                    case "tbKey3":
                        tbKey2.Focus();
                        tbKey2.SelectionStart = tbKey2.Text.Length;
                        break;
                    case "tbKey4":
                        tbKey3.Focus();
                        tbKey3.SelectionStart = tbKey3.Text.Length;
                        break;
                    default:
                        break;
                }
                e.Handled = true;
            }
        }

        private void tbKey_TextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex(@"[A-Za-z0-9]*");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void tbKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            TextChange[] changes = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(changes, 0);

            // Only the first change is examined; its offset and added length locate the inserted
            // text.
            int offset = changes[0].Offset;
            if (changes[0].AddedLength > 0)
            {
                string pattern = @"^[A-Za-z0-9]*$";
                // Any character other than a letter or digit makes the inserted span be cut back
                // out, with the caret returned to its start. For example, typing '#' at offset 2
                // removes one character at 2 and leaves the caret at 2.
                if (!Regex.IsMatch(tb.Text, pattern))
                {
                    tb.Text = tb.Text.Remove(offset, changes[0].AddedLength);
                    tb.Select(offset, 0);
                    return;
                }
                // A single change that fills a box to MaxLength moves focus to the next box, or
                // from tbKey4 to the confirm button, unless a paste is under way.
                if (e.Changes.Count == 1 && tb.MaxLength == tb.Text.Length)
                {
                    var name = tb.Name;
                    switch (name)
                    {
                        case "tbKey1":
                            if (isPaste)
                            {
                                return;
                            }
                            if (isPaste1)
                            {
                                isPaste1 = false;
                                return;
                            }
                            tbKey2.Focus();
                            break;
                        case "tbKey2":
                            if (isPaste)
                            {
                                return;
                            }
                            tbKey3.Focus();
                            break;
                        case "tbKey3":
                            if (isPaste)
                            {
                                return;
                            }
                            tbKey4.Focus();
                            break;
                        case "tbKey4":
                            if (isPaste)
                            {
                                tb.SelectionStart = tb.Text.Length;
                                return;
                            }
                            btnConfirm.Focus();
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
