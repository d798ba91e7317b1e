/*
 * Bundles identifiers, display texts, image paths, two URIs and a flag into one mutable value with
 * no logic of its own.
 */
using System;
namespace GaldaBex.Toasts
{
    /// <summary>
    /// Assignment copies every field; a default instance has null strings and URIs and
    /// IgnoreHistory false.
    /// </summary>
    internal struct ToastData
    {
        public string ID;
        public string AnalyticID;
        public string Title;
        public string Message;
        public string LogoPath;
        public string ImagePath;
        public string LaunchActionID;
        public Uri LaunchActionURL;
        public string ActionButtonID;
        public string ActionButtonText;
        public Uri ActionButtonURL;
        public string DismissText;
        public bool IgnoreHistory;
    }
}
