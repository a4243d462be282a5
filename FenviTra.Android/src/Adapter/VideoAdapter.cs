/*
 * Supplies a view pager with one page per string in the list, each page being a web view that
 * loads that string as a URL. InstantiateItem inflates the page, adds it to the container and
 * returns the page view itself as its key, which IsViewFromObject compares by equality and
 * DestroyItem casts back to a View to remove.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace FenviTra.Android.Adapter
{
    public class VideoAdapter : PagerAdapter
    {
        private List<string> ListVideos;
        private Context context;

        LayoutInflater LayoutInflater;

        public VideoAdapter(List<string> ListVideos, Context context)
        {
            this.ListVideos = ListVideos;
            this.context = context;
            LayoutInflater = LayoutInflater.From(context);
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            View rootView = LayoutInflater.Inflate(Resource.Layout.activity_video_item, container, false);

            rootView.FindViewById<WebView>(Resource.Id.video).SetBackgroundColor(Color.ParseColor("#1d1d1d"));
            rootView.FindViewById<WebView>(Resource.Id.video).Settings.JavaScriptEnabled = true;
            // The position indexes straight into the list, which Count keeps in range; with three
            // URLs, positions 0 to 2 load them in list order.
            rootView.FindViewById<WebView>(Resource.Id.video).LoadUrl(ListVideos[position]);

            container.AddView(rootView);

            return rootView;

        }

        public override int Count => ListVideos.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view.Equals(@object);
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            container.RemoveView((View)@object);
        }
    }
}
