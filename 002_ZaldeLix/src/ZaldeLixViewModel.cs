/*
 * The main window's view model: the pages and the current one, the setup mode found by detection,
 * the chosen language, and the window's Next, Back and Cancel commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Input;
using WixToolset.BootstrapperApplicationApi;
using ZaldeLix.Controller;

namespace ZaldeLix
{
    public class ZaldeLixViewModel : INotifyPropertyChanged
    {
        public ZaldeLixViewModel(ZaldeLixModel model)
        {
            Model = model;
            NextCommand = new RelayCommand(Next);
            BackCommand = new RelayCommand(PreviousPage);
            CancelCommand = new RelayCommand(() => View?.Close());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ZaldeLixModel Model { get; }

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Set once the setup may end without asking the user whether to cancel it.
        /// </summary>
        public bool Canceled { get; set; }

        public Window View { get; set; }

        public IntPtr WindowHandle { get; set; }

        public string ProductTitle => Model.Engine.GetVariableString("WixBundleName");

        private ObservableCollection<BootstrapperPage> _bootstrapperPages = new();
        public ObservableCollection<BootstrapperPage> BootstrapperPages
        {
            get => _bootstrapperPages;
            set => SetField(ref _bootstrapperPages, value);
        }

        private BootstrapperPage _currentPage;
        public BootstrapperPage CurrentPage
        {
            get => _currentPage;
            set => SetField(ref _currentPage, value);
        }

        private LaunchAction _setupMode = LaunchAction.Unknown;
        public LaunchAction SetupMode
        {
            get => _setupMode;
            set
            {
                if (SetField(ref _setupMode, value))
                    RefreshTexts();
            }
        }

        private string _currentLanguage = "en";
        /// <summary>
        /// A key of <see cref="Translations.I18Ns"/>; every bound text is translated anew when it changes.
        /// </summary>
        public string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                if (SetField(ref _currentLanguage, value))
                    RefreshTexts();
            }
        }

        private ImageSource _icon;
        public ImageSource Icon
        {
            get => _icon;
            set => SetField(ref _icon, value);
        }

        public void NextPage()
        {
            var index = BootstrapperPages.IndexOf(CurrentPage);
            if (index + 1 < BootstrapperPages.Count)
                CurrentPage = BootstrapperPages[index + 1];
        }

        public void PreviousPage()
        {
            var index = BootstrapperPages.IndexOf(CurrentPage);
            if (index > 0)
                CurrentPage = BootstrapperPages[index - 1];
        }

        private void Next()
        {
            if (CurrentPage.OverridesNextPageFunction)
                CurrentPage.NextPageFunction();
            else
                NextPage();
        }

        /// <summary>
        /// An empty property name makes every binding on the view model and on the pages read its
        /// values again, so the translating converters run with the current language and mode.
        /// </summary>
        private void RefreshTexts()
        {
            OnPropertyChanged(string.Empty);
            foreach (var page in BootstrapperPages)
                page.OnPropertyChanged(string.Empty);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
