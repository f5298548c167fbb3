// Stand-in for the ad slideshow that the maker's online service fills. Ad services are not
// rebuilt: this plain control only gives the main window's adSlideshow its type.
public class ImageSlideshow : System.Windows.Controls.UserControl
{
}
