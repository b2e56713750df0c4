/*
 * Holds hotspot data. HotSpotEventArgs carries one hotspot for an event. HotSpotElement is a plain
 * property bag with a WPF rectangle, a string color, a System.Drawing location, size and color, an
 * ID and text fields. HotSpotElementCollection stores the elements and looks one up by its
 * HotSpotColor. The string Color and HotSpotColor are separate fields that nothing here keeps in
 * step, and only HotSpotColor is used for lookup and for ToString.
 */
using System;
using System.Drawing;
using System.Collections.ObjectModel;

namespace SOLRELIO.Controls
{
    public class HotSpotEventArgs : EventArgs
    {
        /// <summary>
        /// Public fields rather than properties; the parameterless constructor leaves HotSpot null.
        /// </summary>
        public HotSpotElement HotSpot;
        /// <summary>
        /// Defaults to false, so the tooltip stays on unless a handler sets it to true.
        /// </summary>
        public bool CancelToolTip;

        public HotSpotEventArgs()
        {

        }
    }

    /// <summary>
    /// This class describe each hotspot in the SOLRELIO.
    /// </summary>
    public class HotSpotElement
    {
        #region Private members
        /// <summary>
        /// A WPF shape, unlike Location, Size and HotSpotColor, which are System.Drawing types
        /// brought in by the using above.
        /// </summary>
        private System.Windows.Shapes.Rectangle rectangle;
        private String color;
        bool _IsDefault;
        bool _IsFocused;
        string _Name;
        /// <summary>
        /// Starts as NotSelected, the enum's zero value, until it is set.
        /// </summary>
        SelectionType _Selection;
        Point _Location;
        Size _Size;
        /// <summary>
        /// The key that FindHotSpot matches on, so each element that should be found needs a
        /// distinct value here.
        /// </summary>
        Color _Hotspotcolor;
        int _Hotspotid;
        String _Description;
        private string _Title;
        #endregion

        #region Public members

        public System.Windows.Shapes.Rectangle Rectangle
        {
            get { return rectangle; }
            set { rectangle = value; }
        }
        public String Color
        {
            get { return color; }
            set { color = value; }
        }

        public bool IsDefault
        {
            get
            {
                return _IsDefault;
            }
            set
            {
                _IsDefault = value;
            }
        }

        public bool IsFocused
        {
            get
            {
                return _IsFocused;
            }
            set
            {
                _IsFocused = value;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public SelectionType Selection
        {
            get
            {
                return _Selection;
            }
            set
            {
                _Selection = value;
            }
        }

        public Point Location
        {
            get
            {
                return _Location;
            }
            set
            {
                _Location = value;
            }
        }

        public Size Size
        {
            get
            {
                return _Size;
            }
            set
            {
                _Size = value;
            }
        }

        public Color HotSpotColor
        {
            get
            {
                return _Hotspotcolor;
            }
            set
            {
                _Hotspotcolor = value;
            }
        }

        public int HotSpotID
        {
            get
            {
                return _Hotspotid;
            }
            set
            {
                _Hotspotid = value;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }

        #endregion
       
        #region Public Methods

        #region ToString

        /// <summary>
        /// Formats the ID with the RGB parts only; ID 3 with R=255, G=0, B=0 gives "Hot Spot: 3
        /// (255-0-0)". Alpha is left out, so two colors that differ only in alpha print the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Hot Spot: {0} ({1}-{2}-{3})",
                HotSpotID, HotSpotColor.R, HotSpotColor.G, HotSpotColor.B);
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Strongly typed collection of Hot Spot members.
    /// </summary>
    public class HotSpotElementCollection : Collection<HotSpotElement>
    {
        #region Find HotSpot Element

        /// <summary>
        /// Compares packed ARGB integers, so alpha counts and a named color matches an equal
        /// FromArgb value. The scan runs in insertion order and returns the first match, so with
        /// duplicate colors later elements are never found. It returns null when nothing matches or
        /// the collection is empty.
        /// </summary>
        public HotSpotElement FindHotSpot(Color clr)
        {
            // On an empty collection Count - 1 is -1, so the loop body never runs.
            for (int i = 0; i <= Count - 1; i++)
            {
                HotSpotElement hp = this.Items[i];
                if (hp.HotSpotColor.ToArgb() == clr.ToArgb())
                    return hp;
            }

            return null;
        }

        #endregion

        #region Insert Item

        /// <summary>
        /// Passes straight to the base insert with no check, so elements with duplicate colors are
        /// stored as given.
        /// </summary>
        protected override void InsertItem(int index, HotSpotElement item)
        {
            

            base.InsertItem(index, item);
        }

        #endregion

        #region Set Item

        /// <summary>
        /// Replacing an item is also unchecked, like InsertItem.
        /// </summary>
        protected override void SetItem(int index, HotSpotElement item)
        {

            base.SetItem(index, item);
        }

        #endregion
    }
}
