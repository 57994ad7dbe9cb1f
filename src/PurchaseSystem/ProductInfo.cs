/*
 * Describes one store product: serialized names and a consumable flag, plus store data attached at
 * runtime through SetStoreInfo, which fills LocalizedPrice and sets LoadedFromStore.
 */
using System;
using Core.Serialization;

namespace PurchaseSystem
{
  [Serializable]
  public class ProductInfo
  {
    public Alias Name;
    public Alias ReleaseName;
    public string Description;
    public bool IsConsumable;

    private StoreInfo _storeInfo = null;

    [SerializeIgnore]
    private BoolProperty _loadedFromStore = new BoolProperty(false);

    [SerializeIgnore]
    public Alias CurrentAlias
    {
      get
      {
        var alias = this.Name;
        Alias p = this.ReleaseName;
        // ReleaseName wins only when it has both a name and an id; for example, a ReleaseName with
        // an empty Id falls back to Name.
        return !Alias.IsEmpty(p) ? p : alias;
      }
    }

    [SerializeIgnore]
    public IReadOnlyProperty<bool> LoadedFromStore { get { return _loadedFromStore; } }

    [SerializeIgnore]
    public string LocalizedPrice
    {
      // Null until store info has been set.
      get { return _storeInfo != null ? _storeInfo.LocalizedPrice : null; }
    }

    public void SetStoreInfo(StoreInfo storeInfo)
    {
      _storeInfo = storeInfo;
      // Passing null clears the price and sets LoadedFromStore back to false.
      _loadedFromStore.Set(_storeInfo != null, false);
    }

    public override string ToString()
    {
      return "Product: " + (Name == null ? "<empty>" : Name.ToString());
    }

    public class Alias
    {
      public string Name;
      public string Id;

      public override string ToString()
      {
        return Name ?? "<empty>";
      }

      public static bool IsEmpty(Alias a)
      {
        return a == null || string.IsNullOrEmpty(a.Name) || string.IsNullOrEmpty(a.Id);
      }
    }

    public class StoreInfo
    {
      public string LocalizedPrice;
    }
  }
}
