using System;
using System.Collections.Generic;
using Content.Building;
using DeliverySystem;
using Object = UnityEngine.Object;

/// <summary>
/// Состояние здания.
/// </summary>
public class BuildingState
{
    /// <summary>
    /// Тип здания.
    /// </summary>
    public string TypeId;

    /// <summary>
    /// Флаг наличия здания у игрока.
    /// </summary>
    public bool IsBought;

    /// <summary>
    /// Уровень здания.
    /// </summary>
    public int Level;

    /// <summary>
    /// Идентификаторы сотрудников, работающих в здании.
    /// </summary>
    public List<string> StaffIds;

    /// <summary>
    /// Баффы здания
    /// </summary>
    public Dictionary<GameConstants.BuffTypes, float> Buffs;

    /// <summary>
    /// Items applied to the building, each with its own start time.
    /// </summary>
    public List<AppliedItemState> AppliedItems;

    /// <summary>
    /// Состояние поведения здания
    /// </summary>
    public BuildingBehaviourState BehaviourState;

    public override string ToString()
    {
        return "[BS] " + TypeId;
    }

    /// <summary>
    /// Staff, buff and item collections are empty but non-null. Level stays 0 and IsBought false.
    /// BehaviourState is whatever type.BehaviourDefaultState returns.
    /// </summary>
    public static BuildingState CreateEmpty(BuildingType type)
    {
        var result = new BuildingState
        {
            TypeId = type.Id,
            StaffIds = new List<string>(),
            Buffs = new Dictionary<GameConstants.BuffTypes, float>(),
            AppliedItems = new List<AppliedItemState>(),
            BehaviourState = type.BehaviourDefaultState,
        };

        return result;
    }

}
