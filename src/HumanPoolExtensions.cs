/// <summary>
/// CanBePurchasedOrCitizen is true for anything purchasable or not a celebrity; GetPresenter finds
/// a human's presenter through the view controller's pool, or gives null when either is absent.
/// </summary>
public static class HumanPoolExtensions
{
    public static bool CanBePurchasedOrCitizen(this IHuman human)
    {
        return human.CanBePurchased || human.Type.Recognition != HumanCharacteristic.Recognition.Celebrity;
    }

    public static HumanPresenter GetPresenter(this IHuman human)
    {
        return ViewController.Exists && ViewController.Instance.HumanPoolPresenter != null
            ? ViewController.Instance.HumanPoolPresenter.FindPresenter(human)
            : null;
    }
}
