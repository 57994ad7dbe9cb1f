/*
 * Wraps a scene object as a data-backed game entity whose behaviour lives in attached components.
 * Components are added by type name through AddComponent. Init then sorts the observing components
 * by priority, runs InitInstance with the data path, initialises the shared context and calls
 * OnInit on each observer; after that, FixedUpdate passes the same context to every observer on
 * each physics step. CollectData gathers a snapshot from a state or setting collector, and
 * OnDataReceived hands incoming data to the builder. SaveState and LoadState temporarily point the
 * inherited _dataElement at the state path with caching off, then restore the previous path and
 * cache flag.
 */
using System;
using System.Collections.Generic;
using GameBuilder;
using DataLayer;
using NotificationScripts;
using UnityEngine;
using Object = System.Object;
using Random = UnityEngine.Random;

public class BaseGameObject : GameEntity<BaseGameObject>, IDataOwner {
    public MonoBehaviour Owner;
    /// <summary>
    /// Shared context handed to every observer in OnInit and OnUpdate; FixedUpdate does nothing
    /// while it is null, so the object stays inert until Init assigns it.
    /// </summary>
    [SerializeField] protected IContext _context;
    protected IGameObjectBuilding _builder;

    protected List<IGameObjectContextObserver> _observingComponents = new List<IGameObjectContextObserver>();
    protected List<IComponent> _components = new List<IComponent>();

    protected ObjectNotificationManager _innerNotificationManager;

    /// <summary>
    /// When empty, SaveState and LoadState fall back to GetRuntimeDataPath; ChangeStatePath ignores
    /// null or empty values, so a set path cannot be cleared through it.
    /// </summary>
    private String _statePath;

    private bool _generated;

    /// <summary>
    /// Created lazily on first access, so reading this property never returns null.
    /// </summary>
    public ObjectNotificationManager InnerNotificationManager {
        get {
            if (_innerNotificationManager == null) {
                _innerNotificationManager = new ObjectNotificationManager();
            }
            return _innerNotificationManager;
        }
    }

    public bool Generated {
        get { return _generated; }
        set { _generated = value; }
    }

    public void Init(IContext context, IGameObjectBuilding gameObjectBuilding, string dataPath = "",
                     string statePath = "") {
        _statePath = statePath;
        _builder = gameObjectBuilding;
        _context = context;
        // Sorting happens only here, before InitInstance and the observer loop, so OnInit and
        // OnUpdate run in PriorityComparer order; observers added by AddComponent after Init are
        // appended at the end unsorted.
        _observingComponents.Sort(new PriorityComparer());
        InitInstance(dataPath);
        // The context is initialised after InitInstance and before any observer's OnInit, so
        // observers receive an initialised context.
        _context.Init();

        if (_observingComponents != null) {
            for (int i = 0; i < _observingComponents.Count; i++) {
                var observingComponent = _observingComponents[i];
                observingComponent.OnInit(_context);
            }
        }
    }

    public void AddComponent(String componentName, Dictionary<String, Object> componentData) {
        // Resolved with Type.GetType, so componentName must be a name the runtime can resolve from
        // here, such as a namespace-qualified or assembly-qualified type name.
        var type = Type.GetType(componentName);
        // An existing component of this type is reused and re-initialised, and is added to the
        // lists only once.
        var addedComponent = gameObject.GetComponent(type);
        if (addedComponent == null) {
            addedComponent = gameObject.AddComponent(type);
        }

        var gameComponent = addedComponent as IComponent;

        if (gameComponent != null) {
            gameComponent.RelatedObject = this;
            gameComponent.Init(componentData);
            if (!_components.Contains(gameComponent)) {
                _components.Add(gameComponent);
            }
        }

        // Independent of the IComponent check above, so one component can be registered in both
        // lists.
        var observingComponent = addedComponent as IGameObjectContextObserver;

        if (observingComponent != null && !_observingComponents.Contains(observingComponent)) {
            _observingComponents.Add(observingComponent);
        }
    }

    /// <summary>
    /// Only restores state into components already present; a missing component or one that is not
    /// IStateSerializableComponent is skipped silently.
    /// </summary>
    public void DeserializeComponentState(String componentName, Dictionary<String, Object> componentData) {
        var type = Type.GetType(componentName);
        var addedComponent = gameObject.GetComponent(type);

        if (addedComponent != null) {
            var gameComponent = addedComponent as IStateSerializableComponent;

            if (gameComponent != null) {
                gameComponent.Read(componentData);
            }
        }
    }

    public override void Deactivate() {
        base.Deactivate();
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        // Tests the backing field rather than the property, so deactivation does not create a
        // manager only to empty it.
        if (_innerNotificationManager != null) {
            InnerNotificationManager.RemoveAllObservers();
        }
        if (_context != null) {
            _context.Clear();
        }
    }

    public virtual RawData CollectData() {
        Dictionary<String, Object> _metadata;

        // At play time, an object not marked Generated reports its runtime state through
        // StateCollector; in the editor, or for generated objects, SettingCollector's settings are
        // reported instead. Either collector is added on first use and reused afterwards.
        if (Application.isPlaying && !Generated) {
            StateCollector _collector = gameObject.GetComponent<StateCollector>();

            if (!_collector) {
                _collector = gameObject.AddComponent<StateCollector>();
            }
            _metadata = _collector.GetStates();
        } else {
            SettingCollector _collector = gameObject.GetComponent<SettingCollector>();

            if (!_collector) {
                _collector = gameObject.AddComponent<SettingCollector>();
            }

            _metadata = _collector.CollectSettings();
        }

        // ObjectId comes from the inherited _name, and CreateAt uses local time.
        var result = new RawData {ObjectId = _name, OriginData = _metadata, CreateAt = DateTime.Now};

        return result;
    }

    public virtual void OnDataReceived(RawData data) {
        // Rebuilds the object from the payload's OriginData through the builder stored by Init.
        _builder.BuildObject(this, data.OriginData);
    }

    public void ChangeDataPath(string newDataPath) {
        // Null or empty paths are ignored, leaving the current data path in place.
        if (!String.IsNullOrEmpty(newDataPath)) {
            _dataElement.DataPath = newDataPath;
        }
    } 

    public void ChangeStatePath(string newStatePath) {
        if (!String.IsNullOrEmpty(newStatePath)) {
            _statePath = newStatePath;
        }
    }

    /// <summary>
    /// Writes to the state path without changing the regular data path: the path and cache flag are
    /// swapped in, caching is turned off so the write reaches storage, and both are restored
    /// afterwards. Example: with _statePath empty, data goes under persistentDataPath + "/Runtime".
    /// </summary>
    public void SaveState() {    
        string _tempDataPath = _dataElement.DataPath;
        bool _tempCacheState = _dataElement.UseCache;
        if (String.IsNullOrEmpty(_statePath)) {
            _dataElement.DataPath = GetRuntimeDataPath();
        } else {
            _dataElement.DataPath = _statePath;
        }
        _dataElement.UseCache = false;
        _dataElement.WriteToStorage();
        _dataElement.DataPath = _tempDataPath;
        _dataElement.UseCache = _tempCacheState;
    }

    /// <summary>
    /// Same swap-and-restore as SaveState around ReadFromStorage, so state is read from the state
    /// path and the configured path is unchanged afterwards.
    /// </summary>
    public void LoadState() {
        string _tempDataPath = _dataElement.DataPath;
        bool _tempCacheState = _dataElement.UseCache;
        if (String.IsNullOrEmpty(_statePath)) {
            _dataElement.DataPath = GetRuntimeDataPath();
        } else {
            _dataElement.DataPath = _statePath;
        }
        _dataElement.UseCache = false;
        _dataElement.ReadFromStorage(String.Empty);
        _dataElement.DataPath = _tempDataPath;
        _dataElement.UseCache = _tempCacheState;
    }


    private void FixedUpdate() {
        if (_context == null) {
            return;
        }
        if (_observingComponents != null) {
            for (int i = 0; i < _observingComponents.Count; i++) {
                var observingComponent = _observingComponents[i];
                observingComponent.OnUpdate(_context);
            }
        }
    }

    /// <summary>
    /// The regular data lives at the persistentDataPath root, and runtime state lives in the
    /// Runtime folder beneath it.
    /// </summary>
    protected override String GetDataPath() {
        string _path = Application.persistentDataPath;
        return _path;
    }

    protected override String GetRuntimeDataPath() {
        string _path = Application.persistentDataPath + "/Runtime";
        return _path;
    }

    protected override IDataOwner GetDataOwner() {
        return this;
    }

    /// <summary>
    /// Unity calls this when the object is destroyed; it forwards to the inherited Destroy.
    /// </summary>
    void OnDestroy() {
        Destroy();
    }
}
