/*
 * Shows one seed shop tile for a plant strain: name, price, ripe icon, rarity-coloured backing
 * sprites, and a locked or unlocked face. SetPlantStrainInfo binds a strain and, while it is
 * locked, hooks UnlockStrain to its IsLocked changes so the tile switches face.
 * IsInteractive_ValueChanged chooses the face: unlocked only when the tile is interactive and the
 * strain is not locked, otherwise lock text and a disabled button. OnStarting builds the tile id
 * from the strain name, so a strain must be bound before it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedItemPresenter : UIButtonPresenter
{
    #region Constants

    /// <summary>
    /// Used for common strains, where {0} receives the unlock level.
    /// </summary>
    private const string _unlockText = "Need level {0}";
    private const string _unlockDD = "Find in Dead Drop";

    #endregion


    #region Fields from Unity Editor

    [SerializeField] private GameObject _lockObject;
    [SerializeField] private GameObject _unlockObject;
    [SerializeField] private UILabelPresenter _seedName;
    [SerializeField] private UILabelPresenter _seedPrice;
    [SerializeField] private UILabelPresenter _lockText;
    [SerializeField] private Image _ripeSeedImage;

    [SerializeField] private Image _backFrameSprite;
    [SerializeField] private Image _backBackgroundSprite;
    [SerializeField] private Image _backLeafSprite;
    [SerializeField] private Image _backMaskSprite;
    [SerializeField] private Image _backBandSprite;

    #endregion


    #region Properties

    public PlantsModels.PlantStrain PlantStrainInfo { get; private set; }

    #endregion


    #region Methods

    public void SetPlantStrainInfo(PlantsModels.PlantStrain plantStrain, ItemCollectionElementSpriteHelper spriteHelper)
    {
        // Unhooking the previous strain means only the bound strain's lock changes reach this
        // tile.
        if (PlantStrainInfo != null)
        {
            PlantStrainInfo.IsLocked.Changed -= UnlockStrain;
        }

        PlantStrainInfo = plantStrain;
        // A null strain clears the binding and leaves the visuals as they were.
        if (plantStrain == null)
        {
            return;
        }

        _seedName.SetText(plantStrain.StrainName);
        _seedPrice.SetText(string.Empty + Formating.MoneyToString(plantStrain.SeedPrice));

        if (!plantStrain.IsLocked.Value)
        {
            _ripeSeedImage.sprite = plantStrain.GetRipeStrainIcon();
        }
        else
         {
            PlantStrainInfo.IsLocked.Changed += UnlockStrain;
        }

        SetupSpriteInfoIcon(spriteHelper, plantStrain.Rarity, plantStrain.IsLocked.Value);

        // The button is fetched here because LockButtton and UnlockStrain both use it.
        if (_button == null)
        {
            _button = gameObject.GetComponent<Button>();
        }

        // For example, an interactive tile with a locked strain passes false and shows the lock
        // face.
        IsInteractive_ValueChanged(IsInteractive.Value && !plantStrain.IsLocked.Value);
    }

    public void SetLockText(string lockText)
    {
        var outText = string.Format(_unlockText, lockText);
        _lockText.SetText(outText);
    }

    public void LockStrain()
    {
        _lockObject.gameObject.SetActive(true);
        _unlockObject.gameObject.SetActive(false);
    }

    public void LockButtton()
    {
        _button.interactable = false;
    }

    public void UpdatePrice()
    {
        _seedPrice.SetText(Formating.MoneyToString(PlantStrainInfo.SeedPrice));
    }

    #endregion


    #region Implementation

    public void UnlockStrain()
    {
        _lockObject.gameObject.SetActive(false);
        _unlockObject.gameObject.SetActive(true);
        // Shows the unlocked face and enables the button, then loads the ripe icon if a strain is
        // bound.
        _button.interactable = true;

        if (PlantStrainInfo != null)
        {
            _ripeSeedImage.sprite = PlantStrainInfo.GetRipeStrainIcon();
        }
    }

    protected override void OnStarting()
    {
        IsInteractive.ValueChanged += IsInteractive_ValueChanged;

        Id = "strain_shop_button_" + PlantStrainInfo.StrainName;
        ResourceComponent resComponent = gameObject.GetComponent<ResourceComponent>();
        resComponent.Id = Id;
    }

    private void IsInteractive_ValueChanged(bool value)
    {
        if (value && !PlantStrainInfo.IsLocked.Value)
        {
            UnlockStrain();
        }
        else
        {
            // Common strains show "Need level N", and every other rarity shows the dead drop text.
            if (PlantStrainInfo.Rarity == GameConstants.Rarity.Common)
            {
                SetLockText(PlantStrainInfo.UnlockLevel.ToString());
            }
            else
            {
                _lockText.SetText(_unlockDD);
            }

            LockButtton();

            // An unlocked strain on a non-interactive tile keeps its face and only loses its
            // button.
            if (PlantStrainInfo.IsLocked.Value)
            {
                LockStrain();
            }
        }
    }

    /// <summary>
    /// Frame, background, leaf and band colours depend on both rarity and lock state. The mask
    /// depends only on rarity.
    /// </summary>
    private void SetupSpriteInfoIcon(ItemCollectionElementSpriteHelper spriteHelper, GameConstants.Rarity rarity,
        bool isLocked)
    {
        var frameSpriteInfo = spriteHelper.GetFrameSpriteInfoByType(rarity, isLocked);
        _backFrameSprite.sprite = frameSpriteInfo.RaritySprite;
        _backFrameSprite.color = frameSpriteInfo.RarityColor;
        _backMaskSprite.sprite = spriteHelper.GetMaskSpriteByType(rarity);
        _backBackgroundSprite.color = spriteHelper.GetBackColorByType(rarity, isLocked);
        _backLeafSprite.color = spriteHelper.GetLeafColorByType(rarity, isLocked);
        _backBandSprite.color = spriteHelper.GetParameterHolderColorByType(rarity, isLocked);
    }

    #endregion
}
