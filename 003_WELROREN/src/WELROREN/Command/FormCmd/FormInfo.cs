/*
 * Holds one set of option values, with defaults applied at construction: six boolean flags that
 * all start true, an integer location starting at 3, an alignment string starting at "LeftCenter",
 * a double level starting at 0 and four more integers starting at 0. Each public property is a
 * plain get/set over its own private field with no checks. Any caller can overwrite any value,
 * including null for the alignment string, and a read returns exactly what was last stored.
 */
namespace WELROREN.Command.FormCmd
{
    public class FormInfo
    {
        private bool isH;

        private bool isAuto;

        private bool isDuct;

        private bool isPipe;

        private bool isCableTray;

        private bool isConduit;

        private int location;

        /// <summary>
        /// The only reference-type field; after construction it holds "LeftCenter" and stays
        /// non-null unless a caller assigns null through strAlign.
        /// </summary>
        private string align;

        /// <summary>
        /// Kept as a double while the other numeric settings are ints, so only this value can hold
        /// a fractional amount.
        /// </summary>
        private double level;

        private int offset;

        private int bw;

        private int top;

        private int button;

        /// <summary>
        /// Sets every value through its property rather than its field; the setters only store, so
        /// the effect is the same, and a new instance never shows the type defaults of false or
        /// null.
        /// </summary>
        public FormInfo()
        {
            IsAuto = true;
            IsH = true;
            IsDuct = true;
            IsPipe = true;
            IsCableTray = true;
            IsConduit = true;
            nLocation = 3;
            strAlign = "LeftCenter";
            dLevel = 0d;
            nOffset = 0;
            bBw = 0;
            nTop = 0;
            nButton = 0;
        }

        public bool IsH
        {
            get
            {
                return isH;
            }
            set
            {
                isH = value;
            }
        }

        public bool IsAuto
        {
            get
            {
                return isAuto;
            }
            set
            {
                isAuto = value;
            }
        }

        public bool IsDuct
        {
            get
            {
                return isDuct;
            }
            set
            {
                isDuct = value;
            }
        }

        public bool IsPipe
        {
            get
            {
                return isPipe;
            }
            set
            {
                isPipe = value;
            }
        }

        public bool IsCableTray
        {
            get
            {
                return isCableTray;
            }
            set
            {
                isCableTray = value;
            }
        }

        public bool IsConduit
        {
            get
            {
                return isConduit;
            }
            set
            {
                isConduit = value;
            }
        }

        public int nLocation
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        public string strAlign
        {
            get
            {
                return align;
            }
            set
            {
                align = value;
            }
        }

        public double dLevel
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }

        public int nOffset
        {
            get
            {
                return offset;
            }
            set
            {
                offset = value;
            }
        }

        public int bBw
        {
            get
            {
                return bw;
            }
            set
            {
                bw = value;
            }
        }

        public int nTop
        {
            get
            {
                return top;
            }
            set
            {
                top = value;
            }
        }

        public int nButton
        {
            get
            {
                return button;
            }
            set
            {
                button = value;
            }
        }
    }
}
