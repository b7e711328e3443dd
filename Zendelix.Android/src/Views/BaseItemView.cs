/*
 * Abstract base for the editor's drawable items. Each item holds a frame rectangle, a duration and
 * a selection flag, and must implement Draw against the EditorEngine. It can fetch localized
 * strings through the container-resolved ILocalization service.
 */
using System;
using System.Drawing;
using System.Text;

using Zendelix.Helpers;
using Zendelix.EngineElements;
using Zendelix.Sequencer;
using Zendelix.Graphics;
using Zendelix.Enums;
using Zendelix.Engine;
using Zendelix.Controls;
using Zendelix.Services;
using System.Security.Cryptography;
using System.Runtime;
using Zendelix.UI;

namespace Zendelix.Views
{
    internal abstract class BaseItemView : IDisposable
    {
        public RectangleF Frame { get; set; }

        public abstract void Draw(EditorEngine context);

        public int Duration { get; set; }

        public bool IsSelected { get; set; }

        public string GetString(string key)
        {
            return Container.Instance.Resolve<ILocalization>().GetString(key);
        }

        public virtual void Dispose()
        {
        }
    }

}
