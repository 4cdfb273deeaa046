// Stand-in of Android.Support.V4.App (Fragment, FragmentActivity, FragmentManager, FragmentTransaction, ActivityCompat) for the device host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    using S = Android.App.Activity.State;
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        internal Android.App.Activity.State LifeState = Android.App.Activity.State.New;
        internal int ContainerId;

        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }

        public FragmentManager FragmentManager { get; internal set; }

        public View View { get; internal set; }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

    }

    public class FragmentActivity : Android.App.Activity
    {
        private DeviceFragmentManager fragments;

        public FragmentManager SupportFragmentManager
        {
            get { return fragments ?? (fragments = new DeviceFragmentManager(this)); }
        }

        internal override void FragmentsTo(State state)
        {
            fragments?.MoveAll(state);
        }
    }

    public abstract class FragmentManager : Java.Lang.Object
    {
        public abstract FragmentTransaction BeginTransaction();

    }

    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);

        public abstract int Commit();
    }

    // The fragment manager of one activity: runs committed transactions and moves fragments with the activity's lifecycle.
    internal sealed class DeviceFragmentManager : FragmentManager
    {
        private readonly FragmentActivity activity;
        private readonly List<Fragment> added = new List<Fragment>();
        private readonly List<Action> pending = new List<Action>();
        private int commits;

        internal DeviceFragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public override FragmentTransaction BeginTransaction()
        {
            return new Transaction(this);
        }

        internal bool ExecutePendingTransactions()
        {
            bool any = pending.Count > 0;
            while (pending.Count > 0)
            {
                Action next = pending[0];
                pending.RemoveAt(0);
                next();
            }
            return any;
        }

        private int Enqueue(List<Action> operations)
        {
            pending.Add(() =>
            {
                foreach (Action op in operations)
                {
                    op();
                }
            });
            // Android runs the commit after the current UI message.
            Looper.MainLooper.Post(() => ExecutePendingTransactions());
            // Returns 0, 1, 2 and so on per commit, where Android returns a negative number unless
            // the transaction was added to the back stack.
            return commits++;
        }

        internal void MoveAll(Android.App.Activity.State state)
        {
            if (state >= Android.App.Activity.State.Started)
            {
                ExecutePendingTransactions();
            }
            foreach (Fragment f in added.ToList())
            {
                MoveTo(f, state);
            }
        }

        private void AddFragment(int containerId, Fragment fragment)
        {
            if (activity.LifeState == Android.App.Activity.State.Destroyed)
            {
                return;
            }
            var container = activity.FindViewById(containerId) as ViewGroup;
            if (container == null)
            {
                throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerId.ToString("x") + " (" + Host.Device.Name(containerId) + ") for fragment " + fragment.GetType().Name);
            }
            fragment.ContainerId = containerId;
            added.Add(fragment);
            MoveTo(fragment, activity.LifeState);
        }

        private void RemoveFragment(Fragment fragment)
        {
            if (added.Remove(fragment))
            {
                MoveTo(fragment, Android.App.Activity.State.Destroyed);
            }
        }

        private void MoveTo(Fragment f, S target)
        {
            if (f.LifeState == S.New && target != S.Destroyed && target != S.New)
            {
                f.Activity = activity;
                f.FragmentManager = this;
                f.OnAttach(activity);
                // Every callback gets a null bundle; saved state is never handed back, as Android
                // does after recreation.
                f.OnCreate(null);
                var container = activity.FindViewById(f.ContainerId) as ViewGroup;
                View view = f.OnCreateView(LayoutInflater.From(activity), container, null);
                f.View = view;
                if (view != null && container != null)
                {
                    container.AddView(view);
                }
                if (view != null)
                {
                    f.OnViewCreated(view, null);
                }
                f.OnActivityCreated(null);
                f.LifeState = S.Created;
            }
            if (f.LifeState == S.Created && (target == S.Started || target == S.Resumed))
            {
                f.OnStart();
                f.LifeState = S.Started;
            }
            if (f.LifeState == S.Started && target == S.Resumed)
            {
                f.OnResume();
                f.LifeState = S.Resumed;
            }
            if (f.LifeState == S.Resumed && target != S.Resumed)
            {
                f.OnPause();
                f.LifeState = S.Started;
            }
            if (f.LifeState == S.Started && (target == S.Created || target == S.Destroyed))
            {
                f.OnStop();
                f.LifeState = S.Created;
            }
            if (f.LifeState == S.Created && target == S.Destroyed)
            {
                f.OnDestroyView();
                if (f.View != null)
                {
                    f.View.ParentGroup?.RemoveView(f.View);
                }
                f.OnDestroy();
                f.OnDetach();
                f.View = null;
                f.Activity = null;
                f.FragmentManager = null;
                f.LifeState = S.New;
            }
        }

        private sealed class Transaction : FragmentTransaction
        {
            private readonly DeviceFragmentManager manager;
            private readonly List<Action> operations = new List<Action>();

            internal Transaction(DeviceFragmentManager manager)
            {
                this.manager = manager;
            }

            public override FragmentTransaction Replace(int containerViewId, Fragment fragment)
            {
                operations.Add(() =>
                {
                    foreach (Fragment old in manager.added.Where(f => f.ContainerId == containerViewId).ToList())
                    {
                        manager.RemoveFragment(old);
                    }
                    manager.AddFragment(containerViewId, fragment);
                });
                return this;
            }

            public override int Commit()
            {
                return manager.Enqueue(operations.ToList());
            }
        }
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        // Every permission is granted already, so there is nothing to ask.
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
        }
    }
}
