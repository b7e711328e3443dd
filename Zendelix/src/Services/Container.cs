/*
 * Process-wide service locator holding singletons by type plus lazy factories. Resolve builds a
 * factory-backed service on first request, stores it as the singleton and returns that same
 * instance afterwards. All access goes through one lock. Init registers the app's services, a few
 * eagerly and most as factories that resolve their own dependencies. It does not register
 * ISettingsManager, ILocalization or ServiceClient, so these must be registered before any factory
 * that needs them is resolved.
 */
using System;
using System.Collections.Generic;

namespace Zendelix.Services
{
	public class Container
	{
		public static readonly Container Instance = new Container ();

		Dictionary<Type, object> _registeredTypes = new Dictionary<Type, object> ();
		Dictionary<Type, Func<Container, object>> _factoryTypes = new Dictionary<Type, Func<Container, object>> ();

		object syncObj = new object ();

		Container ()
		{
		}

		/// <summary>
		/// Dictionary.Add throws if a factory for T already exists.
		/// </summary>
		public void Register<T>(Func<Container, object> toRegister) {
			lock (syncObj) {
				_factoryTypes.Add(typeof(T), toRegister);
			}
		}

		internal void Reset()
		{
			lock (syncObj) {
				_registeredTypes.Clear();
				_factoryTypes.Clear();
			}
		}

		/// <summary>
		/// A second instance for the same type throws, including one that Resolve already created
		/// from a factory.
		/// </summary>
		public void Register<T> (T toRegister)
		{
			lock (syncObj) {
				if (_registeredTypes.ContainsKey (typeof(T))) {
					throw new ArgumentException ("Type is already there: " + typeof(T));
				} else {
					_registeredTypes.Add (typeof(T), toRegister);
				}
			}
		}

		public T Resolve<T> ()
		{
			lock (syncObj) {
				if (!_registeredTypes.ContainsKey (typeof(T))) {
					if (_factoryTypes.ContainsKey(typeof(T))) {
						// The factory's result is cached as the instance. The lock is reentrant,
						// so a factory that resolves its own dependencies on the same thread does
						// not block.
						Register<T>((T) _factoryTypes[typeof(T)](this));
					} else {
						throw new ArgumentException ("Type is not registered: " + typeof(T));
					}
				}
				return (T)_registeredTypes [typeof(T)];
			}
		}

		/// <summary>
		/// Reports either an instance or a factory without creating anything.
		/// </summary>
		public bool HasService<T>() {
			lock (syncObj) {
				if (!_registeredTypes.ContainsKey (typeof(T))) {
					return _factoryTypes.ContainsKey (typeof(T));
				} else {
					return true;
				}
			}
		}

		public void Init(bool isTestDriven = false, TrackPreviewMode defaultTrackMode = TrackPreviewMode.Realtime)
        {
			Register<Engine.Profile>((Container c) =>
			{
				return new Engine.Profile((ISettingsManager) c.Resolve<ISettingsManager>());
			});
			Register (new InstrumentsService ());
			Register<ChordService>((Container c) => {
				return new ChordService (
					c.Resolve<ILocalization> (),
					c.Resolve<ISettingsManager> ()
				);
			});
			Register<ScaleService>((Container c) => {
				return new ScaleService (
					c.Resolve<ChordService>()
				);
			});
			Register<SongService>((Container c) => {
				return new SongService(
                    c.Resolve<ILocalization>(),
                    c.Resolve<ChordService>(), 
					c.Resolve<ScaleService>(),
					c.Resolve<ServiceClient>()
				);
			});
			Register(new NoteService());
			Register<GuitarChordsService> ((Container c) => {
				return new GuitarChordsService (c.Resolve<ISettingsManager> ());
			});
			Register<Engine.DataFormatter> ((Container c) => {
				return new Engine.DataFormatter (c.Resolve<ILocalization> ());
			});
			Register<Settings> ((Container c) => {
				return new Settings (c.Resolve<ISettingsManager> (), c.Resolve<ILocalization>(), isTestDriven, defaultTrackMode);
			});
			Register<Midi.MidiService> ((Container c) => {
				return new Midi.MidiService (c.Resolve<ChordService> (), c.Resolve<Settings> ());
			});
			Register<INetworkService>((Container c) => {
				return new NetworkService();
			});
			Register (new Engine.ImageDownloader (4));
		}
	}
}
