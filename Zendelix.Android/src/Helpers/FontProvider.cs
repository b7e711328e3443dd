/*
 * Lazily created singleton that loads three typefaces from the app's assets once and returns them
 * by enum value. CleanUp disposes the typefaces and drops the instance, so the next access to
 * Instance loads them again.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Zendelix.Enums;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.IO.IsolatedStorage;

namespace Zendelix.Helpers
{
    using App = Android.App.Application;

    public class FontProvider : IDisposable
    {
        #region Static region

        private static FontProvider _instance;

        #endregion Static region

        public static FontProvider Instance
        {
            // Creation happens on first access and reads assets through the application context,
            // so that context must already exist.
            get { return _instance ?? (_instance = new FontProvider()); }
        }

        private Dictionary<TypefaceNames, Typeface> _typefaces = new Dictionary<TypefaceNames, Typeface>();

        protected FontProvider()
        {
            _typefaces.Add(TypefaceNames.RobotoCondensed, Typeface.CreateFromAsset(App.Context.Assets, "Fonts/RobotoCondensed-Regular.ttf"));
            _typefaces.Add(TypefaceNames.RhythmsDownstem, Typeface.CreateFromAsset(App.Context.Assets, "Fonts/RhythmsDownstem.ttf"));
            _typefaces.Add(TypefaceNames.LatoLight, Typeface.CreateFromAsset(App.Context.Assets, "Fonts/Lato-Light.ttf"));
        }

        public Typeface GetTypeface(TypefaceNames name)
        {
            Typeface tf;
            if (_typefaces.TryGetValue(name, out tf))
            {
                return tf;
            }
            // Enum values not loaded in the constructor throw instead of returning null.
            throw new ArgumentException($"There is no typeface with the given name: {name.ToString()}.");
        }

        public static void CleanUp()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
            }
        }

        /// <summary>
        /// After Dispose the dictionary is empty and GetTypeface on this object throws; CleanUp
        /// also clears the static instance so a fresh one is built later.
        /// </summary>
        public void Dispose()
        {
            foreach (var typeface in _typefaces.Values)
                typeface.Dispose();

            _typefaces.Clear();
        }
    }
}
