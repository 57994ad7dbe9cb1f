using System;
using System.Collections.Generic;

/// <summary>
/// Состояние города.
/// </summary>
public class CityState
{
    /// <summary>
    /// Идентификатор города.
    /// </summary>
    public string CityId;

    /// <summary>
    /// Состояния зданий.
    /// </summary>
    public List<BuildingState> BuildingStates;

    public string DefaultSellhouseId;
    public string DefaultGrowhouseId;

    public CityDeliveryState Delivery;
    
}

/// <summary>
/// A greenhouse can have only one warehouse link, since that map is keyed by greenhouse id. A
/// warehouse can link a different sell house for each item index.
/// </summary>
public class CityDeliveryState
{
    /// <summary>
    /// Связки менеджера доставки из теплицы в склад 
    /// Формат: Id Теплицы - Id Склада
    /// </summary>
    public Dictionary<String, String> GrowHouseToWarehousesLinks;

    ///<summary>
    ///Связки менеджера доставки из склада в дома продаж
    ///Формат: Id Склада - Id Дома продаж - индекс товара
    ///</summary>
    public Dictionary<String,Dictionary<int,string>> WarehouseToSellhouseLinks;
}
