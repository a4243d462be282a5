using System.Collections.Generic;
using Android.App;
using Android.OS;

namespace Mobile.Extensions.Android.Activities
{
    [Activity(Label = "BaseMultiSelectActivity")]
    public class BaseMultiSelectActivity<TDropDownItem> : ExtensionsBaseActivity
    {
        /// <summary>
        /// These fields are not read or written in the code shown.
        /// </summary>
        List<TDropDownItem> _items;

        List<string> _selectedValues;

        bool _searchEnabled;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}
