/*
 * Holds one list for binding and raises PropertyChanged when a different list is assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuanoVio.PopupModal
{
    /// <summary>
    /// The branches listed by the All Branches popup.
    /// </summary>
    public class BranchesPopupVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty list, so a binding that reads it before any assignment gets no items
        /// rather than null.
        /// </summary>
        private List<BranchLocatorVM> branchLocatorVMs = new List<BranchLocatorVM>();
        public List<BranchLocatorVM> BranchLocatorVMs
        {
            get { return branchLocatorVMs; }
            // Compares references, so adding to or clearing the held list raises nothing.
            set { if (branchLocatorVMs != value) { branchLocatorVMs = value; OnPropertyChanged(); } }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
