/// <summary>
/// Reads the per-object configs from the loaded content before the game starts.
/// </summary>
public class StaticDataLoader
{
    public void LoadAllConfigs()
    {
        var config = ConfigLoader.Config;
        if (config == null)
        {
            Logger.Warning.Log(this, "Objects data config is empty");
            return;
        }

        Logger.Info.Log(this, string.Format("Objects data config: {0} buildings, {1} humans, {2} plants, {3} spine",
            config.Buildings.Count, config.Humans.Count, config.Plants.Count, config.HumanSpine.Count));
    }
}
