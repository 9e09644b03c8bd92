using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Cutting.ProcessDatabase;

namespace EvdeVik.Cutting
{
    /// <summary>
    /// One colour of a job and what the cutter does with it: the colour, its cut action, the
    /// cutter whose processes the action picks from, and whether the colour is cut at all.
    /// </summary>
    public class ColorAction : INotifyPropertyChanged
    {
        private ColorBase _Color;
        private ActionBase _Action;
        private string _Cutter = "";
        private bool _Enabled = false;

        public ColorAction() : this(new ColorBase())
        {
        }

        public ColorAction(ColorBase color)
        {
            _Color = color;
            _Action = new ActionBase(this);
        }

        /// <summary>
        /// Deep copy: the colour and the action are rebuilt, the action with this as its owner.
        /// </summary>
        public ColorAction(ColorAction from)
        {
            _Color = new ColorBase(from.Color);
            _Action = new ActionBase(this, from.Action);
            _Cutter = from.Cutter;
            _Enabled = from.Enabled;
        }

        public ColorBase Color
        {
            get { return _Color; }
            set { _Color = value; OnPropertyChanged("Color"); }
        }

        public ActionBase Action
        {
            get { return _Action; }
            set { _Action = value; OnPropertyChanged("Action"); }
        }

        public string Cutter
        {
            get { return _Cutter; }
            set { _Cutter = value; OnPropertyChanged("Cutter"); OnPropertyChanged("Processes"); }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; OnPropertyChanged("Enabled"); }
        }

        public bool IsNamed
        {
            get { return Color.IsNamed; }
        }

        /// <summary>
        /// The processes the loaded process database holds for this colour's cutter (null when it
        /// has none).
        /// </summary>
        public ObservableCollection<string> Processes
        {
            get { return CutProcessDatabaseInterface.Database.GetProcesses(Cutter); }
        }

        /// <summary>
        /// Same colour: named colours by name, others by their four channels (ColorBase.Equals).
        /// </summary>
        public bool CompareColors(ColorAction that)
        {
            return that != null && Color.Equals(that.Color);
        }

        /// <summary>
        /// The colour's name, as the cut-by-colour list shows the row.
        /// </summary>
        public override string ToString()
        {
            return Color.Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(String propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    public class ColorActionList : ObservableCollection<ColorAction>
    {
        public ColorActionList()
        {
        }

        /// <summary>
        /// Deep copy: each colour action is copied.
        /// </summary>
        public ColorActionList(ColorActionList from)
        {
            foreach (ColorAction color in from)
                Add(new ColorAction(color));
        }

        /// <summary>
        /// Adds a copy of each colour of colors that this list does not hold yet.
        /// </summary>
        public void AddMissingColors(ColorActionList colors)
        {
            foreach (ColorAction color in colors)
            {
                bool found = false;
                foreach (ColorAction mine in this)
                    found |= mine.CompareColors(color);
                if (!found)
                    Add(new ColorAction(color));
            }
        }
    }
}
