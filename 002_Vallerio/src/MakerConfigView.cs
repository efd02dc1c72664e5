/*
 * Settings panel that lets the user pick an SDK mode, a space step and a domain environment, then
 * saves them and quits the application. Start reads the current values from VersionController and
 * the network provider. It then fills each dropdown with its enum's names, selects the current
 * entry and hooks change handlers that update the selected fields. Done stores the published
 * toggle in PlayerPrefs, passes the selections to the token manager, waits 1.5 seconds and calls
 * Application.Quit; Cancel only destroys the panel.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using VallerioUtils;
using Vallerio.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vallerio.SpaceMaker.Authoring;
using VallerioXR.Place;

public class MakerConfigView : MonoBehaviour
{
    [SerializeField]
    private StudioTokenManager tokenManager;
    [SerializeField]
    private NetworkProviderSO networkProvider;
    [SerializeField]
    private TMP_Dropdown domainDropDown;
    [SerializeField]
    private TMP_Dropdown modeDropDown;
    [SerializeField]
    private TMP_Dropdown stepDropDown;
    [SerializeField]
    private Button cancelButton;
    [SerializeField]
    private Button doneButton;
    [SerializeField]
    private Toggle usePublished;

    private VersionController vc => VersionController.Instance;
    private VersionController.Mode selectedModeValue;
    private SpaceStep selectedStepValue;
    private DomainType selectedDomainType;
    private EnvType selecteDomainENVType;
    /// <summary>
    /// PlayerPrefs key holding the toggle as 1 or 0.
    /// </summary>
    private string UsePublishedKey = "MakerUsePublishedKey";
    private void Start()
    {
        // Clearing the key at start means an earlier choice is not kept unless Done runs again.
        PlayerPrefs.DeleteKey(UsePublishedKey);
        
        // The toggle always starts on; Done saves usePublished.isOn.
        usePublished.isOn = true;
        
        selectedModeValue = vc.CurrentMode;
        selectedStepValue = vc.CurrentSpaceStep;
        // No dropdown changes selectedDomainType; Done sends back the value read here.
        selectedDomainType = networkProvider.DomainType;
        selecteDomainENVType = networkProvider.DomainEnvType; 
        
        cancelButton.onClick.AddListener(() =>
        {
            Destroy(gameObject);
        });

        doneButton.onClick.AddListener(async () =>
        {
            PlayerPrefs.SetInt(UsePublishedKey, Convert.ToInt32(usePublished.isOn));
            Debug.LogWarning($"env : {selecteDomainENVType}, domain : {selectedDomainType}, mode: {selectedModeValue}, step: {selectedStepValue}");
            tokenManager.SetSDKMode(selectedModeValue, selectedStepValue);
            tokenManager.Set(selecteDomainENVType, selectedDomainType);
            // The click handler is async, so it returns at this await and Quit runs 1.5 seconds
            // later.
            await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
            
            Application.Quit();
        });
        
        #region Mode
        
        // Options are cleared first so each dropdown holds only the enum names added below.
        modeDropDown.ClearOptions();
        stepDropDown.ClearOptions();
        domainDropDown.ClearOptions();
        
        // Enum 값들을 문자열 배열로 가져옴
        string[] enumNames = Enum.GetNames(typeof(VersionController.Mode));

        // Dropdown 옵션 추가
        modeDropDown.AddOptions(new System.Collections.Generic.List<string>(enumNames));
        
        // enumNames 배열에서 VersionController.Mode의 인덱스를 찾음
        int selectedIndex = Enum.GetNames(typeof(VersionController.Mode))
            .Select((mode, index) => mode == selectedModeValue.ToString() ? index : -1)
            .Where(index => index != -1)
            .FirstOrDefault();

        // The query above maps each name to its index if it matches the current mode and to -1
        // otherwise, then takes the first hit. E.g. with three names and the current mode second
        // this gives [-1, 1, -1] and index 1; no match gives FirstOrDefault's 0, the first option.
        modeDropDown.value = selectedIndex;

        // The listener is added after value is set, so the initial selection does not call the
        // handler.
        modeDropDown.onValueChanged.AddListener(OnVersionControllerModeDropdownValueChanged);
        #endregion
        
        #region SpaceStep
        
        // Enum.GetNames orders names by underlying value, so each option's index is the rank of
        // its value.
        string[] enumSpaceStepNames = Enum.GetNames(typeof(VallerioXR.Place.SpaceStep));
        
        // Dropdown 옵션 추가
        stepDropDown.AddOptions(new System.Collections.Generic.List<string>(enumSpaceStepNames));
        
        // enumNames 배열에서 VallerioXR.Place.SpaceStep의 인덱스를 찾음
        int selectedSpaceStepIndex = Enum.GetNames(typeof(VallerioXR.Place.SpaceStep))
            .Select((mode, index) => mode == selectedStepValue.ToString() ? index : -1)
            .Where(index => index != -1)
            .FirstOrDefault();

        // Same index lookup as for the mode.
        stepDropDown.value = selectedSpaceStepIndex;

        stepDropDown.onValueChanged.AddListener(OnSpaceStepDropdownValueChanged);
        
        # endregion

        #region Domain
        
        // Enum 값들을 문자열 배열로 가져옴
        string[] enumDomainEnvNames = Enum.GetNames(typeof(EnvType));

        // Dropdown 옵션 추가
        domainDropDown.AddOptions(new System.Collections.Generic.List<string>(enumDomainEnvNames));
        
        // enumNames 배열에서 EnvType의 인덱스를 찾음
        int selectedDomainIndex = Enum.GetNames(typeof(EnvType))
            .Select((mode, index) => mode == selecteDomainENVType.ToString() ? index : -1)
            .Where(index => index != -1)
            .FirstOrDefault();

        domainDropDown.value = selectedDomainIndex;

        // This dropdown lists EnvType names, and choosing one changes only selecteDomainENVType.
        domainDropDown.onValueChanged.AddListener(OnDomainEnvDropdownValueChanged);

        #endregion
    }
    
    private void OnDestroy()
    {
        Debug.Log("====================SDKConfigView OnDestroy");
        modeDropDown.onValueChanged.RemoveAllListeners();
        stepDropDown.onValueChanged.RemoveAllListeners();
    }

    // index는 ENUM 순서
    void OnVersionControllerModeDropdownValueChanged(int index)
    {
        // Parses the option text back into the enum, so this works whatever the numeric values
        // are.
        selectedModeValue = (VersionController.Mode)Enum.Parse(typeof(VersionController.Mode), modeDropDown.options[index].text);
        Debug.Log("Selected Enum Value: " + selectedModeValue.ToString());
    }
    
    /// <summary>
    /// Casts the index straight to SpaceStep, which matches the chosen option only while the enum's
    /// values run 0, 1, 2 and so on in the order GetNames lists them.
    /// </summary>
    void OnSpaceStepDropdownValueChanged(int index)
    {
        // index는 0부터 시작하니 (VallerioXR.Place.SpaceStep)index 로 선택된 VallerioXR.Place.SpaceStep을 변경할수 있음 
        selectedStepValue = (VallerioXR.Place.SpaceStep)index;
        Debug.Log("Selected Enum Value: " + selectedStepValue.ToString());
    }
    
    /// <summary>
    /// Same direct cast as the step handler, with the same requirement on EnvType's values.
    /// </summary>
    void OnDomainEnvDropdownValueChanged(int index)
    {
        selecteDomainENVType = (EnvType)index;
        Debug.Log("Selected Enum Value: " + selecteDomainENVType.ToString());
    }
}
