/*
 * Wraps the observable collection of resolution rows that ResultPage fills. The collection starts
 * empty rather than null, so rows can be added at once. Replacing it with the same reference
 * raises no notification, while adding or removing rows notifies through ObservableCollection
 * itself.
 */
using System.Collections.ObjectModel;

namespace ViewModel
{
    class ResolutionListViewModel : ViewModelBase
    {
        public ObservableCollection<ResolutionInfoViewModel> listResolution
        {
            get
            {
                return m_listResolution;
            }
            set
            {
                if ( m_listResolution == value )
                    return;
                m_listResolution = value;
                base.OnPropertyChanged( "listResolution" );
            }
        }

        ObservableCollection<ResolutionInfoViewModel> m_listResolution = new ObservableCollection<ResolutionInfoViewModel>();
    }
}
