/// <summary>
/// Tutorial rule that is ready when the city look equals Look; it checks once in OnStart and
/// subscribes to look changes only if the two differ.
/// </summary>
public class CityLookRule : BaseTutorialRule
{
    public LocationStates Look;

    private ICityController _city;
    private bool _isReady;

    protected override void OnStart()
    {
        _city = Game.Controller.City;
        _isReady = (_city.Look.Value == Look);

        if (!_isReady)
        {
            _city.Look.ValueChanged += City_Look_ValueChanged;
        }
    }
    
    public override bool Update()
    {
        return _isReady;
    }
    
    protected override void OnStop()
    {
        if (_city != null)
        {
            _city.Look.ValueChanged -= City_Look_ValueChanged;
            _city = null;
        }
    }

    private void City_Look_ValueChanged(LocationStates obj)
    {
        // This recomputes rather than latching, so the rule turns unready again if the look moves
        // away before OnStop.
        _isReady = (_city.Look.Value == Look);
    }
}
