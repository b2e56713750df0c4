using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// Interaction logic for HotSpotImage.xaml
    /// </summary>
    [System.ComponentModel.DefaultEvent("HotSpotFound")]
    [System.ComponentModel.DefaultProperty("HotSpots")]
    public partial class HotSpotImage : Image
        { 
        /// <summary>
        /// Gets or sets the hot spot collection.
        /// </summary>
        /// <value>The hot spot collection.</value>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public HotSpotElementCollection HotSpotCollection 
        {
            // Replacing the collection does not redraw by itself. The outlines follow whatever
            // collection OnRender finds on its next pass.
            get { return hotspotCollection; }
            set { hotspotCollection = value; }
        }

        private HotSpotElementCollection hotspotCollection = new HotSpotElementCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="HotSpotImage"/> class.
        /// </summary>
        public HotSpotImage()
        {
            // The mouse and Loaded handlers are attached for the life of the image and are never
            // detached.
            InitializeComponent();

            //Attach Mouse Down to this
            MouseDown += SOLRELIOHotSpotImage_MouseDown;

            //Attch to the Loaded Event
            Loaded += SOLRELIOHotSpotImage_Loaded;
        }
        private void SOLRELIOHotSpotImage_Loaded(object sender, RoutedEventArgs e)
        {
            //Define a pen - and SolidBrush for the Rectangle
            Pen rectanglePen = new Pen();
            rectanglePen.Brush = new SolidColorBrush(Colors.Blue);

            //do this for each of the elemnets in the Hot spot collections
            foreach (HotSpotElement it in hotspotCollection)
            {
                if (it.Selection == SelectionType.Selected)
                {
                }
            }

        }
        /// <summary>
        /// For each hotspot whose selection is not Selected, this draws a 3-pixel blue outline with
        /// a transparent fill at its Location and Size in this element's coordinates. Selected
        /// hotspots get no outline, and the image stays visible inside each outline.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        { 
            base.OnRender(dc);

            Border border = new Border();
            border.BorderBrush = new SolidColorBrush(Colors.Blue);
            border.BorderThickness = new Thickness(1.0);

            SolidColorBrush transBrush = new SolidColorBrush(Colors.Transparent);
            Pen rectanglePen = new Pen(new SolidColorBrush(Colors.Blue), 3);
            Rect rectangle = new Rect(DesiredSize);

            //do this for each of the elemnets in the Hot spot collections
            foreach (HotSpotElement it in hotspotCollection)
            {
                    if (it.Selection != SelectionType.Selected)
                    dc.DrawRectangle(transBrush, rectanglePen, new Rect(it.Location.X, it.Location.Y, it.Size.Width, it.Size.Height));
                    
            }

        }
        /// <summary>
        /// When the user clisk on the image
        /// </summary>
        private void SOLRELIOHotSpotImage_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
         
        }

        private void PrepareAndRaiseClickEvent(int x, int y)
        {
         
        }
    }
}
