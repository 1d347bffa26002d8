// Stand-in for the host UI's navigation history and its entries.
using System.Collections.Generic;

namespace Ixtelin.Synapse3.Common
{
    public class UserNavigationHistory
    {
        private static readonly UserNavigationHistory instance = new UserNavigationHistory();

        public static UserNavigationHistory GetInstance()
        {
            return instance;
        }

        public bool IsHistoryUpdate { get; set; }
        public List<UserNavigationModel> History { get; } = new List<UserNavigationModel>();
    }

    public class UserNavigationModel
    {
        public string MenuItem { get; set; }
        public string SubMenuItem { get; set; }
        public int SubMenuItemIndex { get; set; }
        public bool IsCurrent { get; set; }
        public string DeviceName { get; set; }
    }
}
