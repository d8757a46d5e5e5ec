/*
 * Builds one desktop menu entry: a titled image that scales up and shows an overlay while the
 * pointer is over it, and a background that turns blue on hover or click. The static Current holds
 * the last clicked entry and is shared by every instance. When the pointer leaves an entry, white
 * is restored only if that entry is not the selected one. A click first whitens the previous
 * selection.
 */
namespace Syriren.Desktop
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class MenuButton : UserControl
    {
        private Page mainPage;
        public static MenuButton Current;

        public MenuButton(string n, string title)
        {
            // Required to initialize variables
            InitializeComponent();
            // The as cast gives null if the root visual is some other type.
            this.mainPage = Application.Current.RootVisual as Page;
            this.Name = n;
            this.mt.Text = title;
            // Both storyboards are aimed at the img_scale transform here in code, so MouseEnter
            // and MouseLeave animate the same scale.
            Storyboard.SetTarget(this.myStoryboard, this.img_scale);
            Storyboard.SetTarget(this.myStoryboard1, this.img_scale);
            // The control name doubles as the icon key: n = "files" loads images/files.png.
            this.mImage.Source = Images.Get("images/" + n + ".png");
        }

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            Image img = sender as Image;
            // Stop before Begin restarts the grow animation from its start even while it is still
            // running.
            myStoryboard.Stop();
            myStoryboard.Begin();
            // The handler expects the image to sit in a StackPanel whose first child is a Grid;
            // any other layout leaves sp or g null and the next access throws.
            StackPanel sp = img.Parent as StackPanel;
            Grid g = sp.Children[0] as Grid;
            g.Visibility = Visibility.Visible;
            this.SetButtonStyle(Colors.Blue);
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            Image img = sender as Image;
            myStoryboard1.Stop();
            myStoryboard1.Begin();
            StackPanel sp = img.Parent as StackPanel;
            Grid g = sp.Children[0] as Grid;
            g.Visibility = Visibility.Collapsed;
            // The selected entry keeps its blue background after the pointer leaves.
            if (MenuButton.Current != this)
                this.SetButtonStyle(Colors.White);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MenuButton.Current != null)
                MenuButton.Current.SetButtonStyle(Colors.White);
            MenuButton.Current = this;
            this.SetButtonStyle(Colors.Blue);
        }

        public void SetButtonStyle(Color color)
        {
            this.buttonBg.Background = new SolidColorBrush(color);
        }
    }
}
