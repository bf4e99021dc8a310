/*
 * Base of every wizard page: holds the view model, raises property changes for the page's bindings,
 * and tells the main window what its buttons may do on this page.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZaldeLix
{
    public abstract class BootstrapperPage : INotifyPropertyChanged
    {
        protected BootstrapperPage(ZaldeLixViewModel bootstrapper)
        {
            Bootstrapper = bootstrapper;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ZaldeLixViewModel Bootstrapper { get; }

        /// <summary>
        /// The translation key of the page's name, shown in the sidebar.
        /// </summary>
        public abstract string NameKey { get; }

        public virtual bool NextButtonEnabled => true;

        public virtual string NextButtonTextKey => "button_next";

        public virtual bool BackButtonEnabled => true;

        public virtual bool CancelButtonEnabled => true;

        /// <summary>
        /// When true, the Next button calls <see cref="NextPageFunction"/> instead of moving on.
        /// </summary>
        public virtual bool OverridesNextPageFunction => false;

        public virtual void NextPageFunction() => Bootstrapper.NextPage();

        private string _stepNumber = "";
        public string StepNumber
        {
            get => _stepNumber;
            set => SetField(ref _stepNumber, value);
        }

        protected internal void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
