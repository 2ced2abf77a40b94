/*
 * Kinds of setting components, each with an explicit number: 1 to 3 for hidden or fixed values,
 * 100 to 105 for basic labels, boxes, group boxes and bitfields, 500 and up for specialised
 * editors, and 1000 and up for system-specific ones. The numbers are not consecutive, and some in
 * the 500 range are skipped.
 */
namespace LanreTra
{
    public enum SettingComponentType
    {
        RequiredHidden = 1,
        Hidden = 2,
        SetValue = 3,
        SimpleLabel = 100,
        SimpleCheckBox = 101,
        SimpleComboBox = 102,
        ReadOnlyCheckBox = 103,
        SimpleGroupBox = 104,
        CheckBitfield = 105,
        EscSoftwareUpdate = 500,
        VoltageCutoff = 501,
        DynamicCurve = 502,
        LinearSpinner = 503,
        GovernorGain = 504,
        BergFreq = 505,
        BergControl = 506,
        BergChannelSlider = 507,
        SequentialMemory = 508,
        ThunderbirdVoltageCutoff = 509,
        MillisecondDisplayLabel = 510,
        LoggingDataOpperations = 511,
        AdvancedThrottle = 512,
        FileOperations = 513,
        ThunderbirdVoltageCutoff2 = 514,
        LoggingDataEnabled = 515,
        CHEATActivationRange = 516,
        AdvancedThrottleLongFormat = 517,
        TorqueLimit = 518,
        AdvancedThrottleLongFormatNewEndpoints = 519,
        /// <summary>
        /// Declared out of numeric order: AlarmTemperature is 521 and AlarmPresets 520; the
        /// explicit values, not the order of declaration, set each member's number.
        /// </summary>
        AlarmTemperature = 521,
        AlarmPresets = 520,
        AdvancedThrottleLongFormatNewEndpointsMultiRotorNoSimple = 524,
        AdvancedThrottleLongFormatNewEndpointsMultiRotor = 525,
        AdvancedThrottleLongFormatNewEndpointsMultiRotorExternalGov = 526,
        AdvancedThrottleLongFormatNewEndpointsMultiRotor2ExternalGov = 527,
        AdvancedThrottleLongFormatNewEndpointsMultiRotorNoSimpleExternalGov = 528,
        AdvancedThrottleLongFormatNewEndpointsMultiRotor2NoSimpleExternalGov = 529,
        RX2Mode = 530,
        MultiRotorEndpoints = 531,
        DynamicCurve1024 = 532,
        ComboCheck = 533,
        LoggingDataEnabledV2 = 534,
        DynamicCurve16b = 535,
        ThrottleOverTime = 536,
        TimingEnable=537,
        TimingRange = 538,
        LoggingDataOpperationsV2 = 539,
        DyneticSystem = 1001, // For use with the Dynetic System
        IndustrialThrottle = 1002, //For use with the Industrial Throttle
        RiniControlRPM = 1050,
        ResetLog = 1051,
        OnTimeLogOpperations = 1052
    }
}
