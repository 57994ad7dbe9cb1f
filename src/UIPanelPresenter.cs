/*
 * Adds no members to ViewPresenter, only a distinct component type.
 */
using UnityEngine;

public class UIPanelPresenter : ViewPresenter
{
}
