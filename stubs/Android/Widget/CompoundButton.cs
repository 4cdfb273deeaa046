// Stand-in of Android.Widget.CompoundButton, CheckBox, RadioButton, RadioGroup and Switch for the device host.
using System;
using System.Linq;
using Android.Content;

namespace Android.Widget
{
    public abstract class CompoundButton : Button
    {
        private bool isChecked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                OnCheckedSet();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        internal virtual void OnCheckedSet()
        {
        }

        internal void SetCheckedQuietly(bool value)
        {
            isChecked = value;
        }

        // A tap toggles the state first, then raises Click, as Android's performClick does.
        internal override void UserTap()
        {
            Toggle();
            PerformClick();
        }

        internal override string Describe()
        {
            return (Checked ? "[x]" : "[ ]") + (Length() == 0 ? "" : " " + base.Describe());
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; private set; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// Keeps only the on/off state; Android's on and off texts and its thumb and track drawables
    /// are not imitated.
    /// </summary>
    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        // A radio button only turns on when tapped.
        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }

        // Checking one radio button of a group unchecks the others.
        internal override void OnCheckedSet()
        {
            var group = ParentGroup as RadioGroup;
            if (Checked && group != null)
            {
                foreach (RadioButton other in group.Children.OfType<RadioButton>().Where(r => r != this).ToList())
                {
                    other.Checked = false;
                }
            }
        }
    }

    /// <summary>
    /// Unlike Android's RadioGroup, this stub has no checked id, Check, ClearCheck or
    /// checked-change event; RadioButton does the unchecking of siblings itself.
    /// </summary>
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

    }
}
