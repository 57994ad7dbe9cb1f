/*
 * Turns "ProcessResultAnimationNotification" notifications into pooled money, spend-money or
 * strain animations. Awake builds one pool per template, and OnEnable and OnDisable pair the
 * observer. The handler reads the notification's data, takes an object from the pool named after
 * the matching template and calls its Show.
 */
using UnityEngine;
using PlantsModels;
using NotificationScripts;

public class ProcessResultAnimationPanelController : MonoBehaviour
{
    [SerializeField]
    private ProcessResultAnimationMoneyPresenter _processResultAnimationMoneyTemplate;

    [SerializeField]
    private ProcessResultAnimationStrainPresenter _processResultAnimationStrainTemplate;

    [SerializeField]
    private ProcessResultAnimationSpendMoneyPresenter _processResultAnimationSendMoneyTemplate; 

    [SerializeField]
    private int _poolSize = 2;

    /// <summary>
    /// Each pool is keyed by its template's name, which the handler uses to fetch objects.
    /// </summary>
    private void Awake()
    {
        ObjectPoolManager.CreatePool(_processResultAnimationMoneyTemplate.gameObject, _poolSize, 30, transform);
        ObjectPoolManager.CreatePool(_processResultAnimationStrainTemplate.gameObject, _poolSize, 30, transform);
        ObjectPoolManager.CreatePool(_processResultAnimationSendMoneyTemplate.gameObject, _poolSize, 30, transform);
    }

    private void OnEnable()
    {
        NotificationCenter.Instance.AddObserver(HandleProcessResultAnimationNotification, "ProcessResultAnimationNotification", false);
    }

    private void OnDisable()
    {
        NotificationCenter.Instance.RemoveObserver(HandleProcessResultAnimationNotification, "ProcessResultAnimationNotification");
    }

    private void HandleProcessResultAnimationNotification(Notification notification)
    {
        // All three keys are read before the switch, so every notification needs "animationType",
        // "position" and "value", even SpendMoney, which uses only the value. The boxed values
        // must be exactly these types, as unboxing casts do not convert.
        eProcessResultAnimationType animationType = (eProcessResultAnimationType) notification.Data["animationType"];
        Vector3 position = (Vector3) notification.Data["position"];
        int value = (int) notification.Data["value"];
        
        switch (animationType)
        {
		case eProcessResultAnimationType.Money:
	            ProcessResultAnimationMoneyPresenter newProcessResultAnimationMoneyPresenter = ObjectPoolManager.GetObject(_processResultAnimationMoneyTemplate.name).GetComponent<ProcessResultAnimationMoneyPresenter>();
	            newProcessResultAnimationMoneyPresenter.Show(position, value);
	            break;
	    case eProcessResultAnimationType.SpendMoney:
	            // SpendMoney is shown with the value alone and no position.
	            ProcessResultAnimationSpendMoneyPresenter newProcessResultAnimationSpendMoneyPresenter = ObjectPoolManager.GetObject(_processResultAnimationSendMoneyTemplate.name).GetComponent<ProcessResultAnimationSpendMoneyPresenter>();
	            newProcessResultAnimationSpendMoneyPresenter.Show(value);
		    break;
        case eProcessResultAnimationType.Strain:
                // Strain notifications also carry the strain under "StrainKey", which supplies the
                // icon.
                PlantStrain plantStrain = (PlantStrain)notification.Data["StrainKey"];
                ProcessResultAnimationStrainPresenter newProcessResultAnimationStrainPresenter = ObjectPoolManager.GetObject(_processResultAnimationStrainTemplate.name).GetComponent<ProcessResultAnimationStrainPresenter>();
                newProcessResultAnimationStrainPresenter.Show(position, value, plantStrain);
            break;
        default:
            // Any other type is logged and nothing is shown.
            Logger.Error.Log(this, "Unhandled ProcessResultAnimation Type = " + animationType);
            break;

        }
    }

}
