using System.Collections.Generic;
using Android.App;
using Android.OS;

namespace Mobile.Extensions.Android.Activities
{
    [Activity(Label = "BaseListSelectionActivity")]
    public class BaseListSelectionActivity<TDropDownItem> : ExtensionsBaseActivity
    {
        /// <summary>
        /// These fields are not read or written in the code shown.
        /// </summary>
        List<TDropDownItem> _items;

        string _selectedValue;

        bool _searchEnabled;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}
