/*
 * Names the integer property identifiers and a complex-number value type for a function generator
 * driver. Each enum member carries an explicit value, so callers pass the number itself and the
 * declaration order has no effect. The members are not listed in numeric order. The struct is a
 * plain pair of doubles with no behaviour of its own.
 */
namespace InstrumentDriverInterop.Ivi
{
    /// <summary>
    /// Structs default to sequential layout, so Real is stored before Imaginary. Reordering or
    /// adding fields would change the memory layout seen by anything that reads the struct as raw
    /// data.
    /// </summary>
    public struct niFgenComplexF64
    {
        public double Real;
        public double Imaginary;
    }

    /// <summary>
    /// The underlying type is int, and every value is set explicitly. Renaming a member is harmless
    /// to the numbers, but changing a value changes which property a caller addresses. Casting an
    /// unlisted int to this enum is allowed and raises no error.
    /// </summary>
    public enum niFgenProperties
    {
        RangeCheck = 1050002,
        QueryInstrumentStatus = 1050003,
        Cache = 1050004,
        Simulate = 1050005,
        RecordCoercions = 1050006,
        InterchangeCheck = 1050021,
        SpecificDriverDescription = 1050514,
        SpecificDriverVendor = 1050513,
        SpecificDriverClassSpecMajorVersion = 1050515,
        SpecificDriverClassSpecMinorVersion = 1050516,
        SpecificDriverPrefix = 1050302,
        SpecificDriverRevision = 1050551,
        /// <summary>
        /// ChannelCount and NumChannels share the same value, so the two names compare equal.
        /// Converting that value back to text yields one of the two names, and which one is not
        /// guaranteed. A switch over this enum cannot list both as separate cases.
        /// </summary>
        ChannelCount = 1050203,
        SupportedInstrumentModels = 1050327,
        GroupCapabilities = 1050401,
        InstrumentManufacturer = 1050511,
        InstrumentModel = 1050512,
        InstrumentFirmwareRevision = 1050510,
        LogicalName = 1050305,
        OperationMode = 1250005,
        OutputMode = 1250001,
        RefClockSource = 1250002,
        OutputEnabled = 1250003,
        OutputImpedance = 1250004,
        FuncWaveform = 1250101,
        FuncAmplitude = 1250102,
        FuncDcOffset = 1250103,
        FuncFrequency = 1250104,
        FuncStartPhase = 1250105,
        FuncDutyCycleHigh = 1250106,
        FuncBufferSize = 1150238,
        FuncMaxBufferSize = 1150239,
        FreqListHandle = 1150208,
        MaxNumFreqLists = 1150209,
        MinFreqListLength = 1150210,
        MaxFreqListLength = 1150211,
        MinFreqListDuration = 1150212,
        MaxFreqListDuration = 1150213,
        FreqListDurationQuantum = 1150214,
        ArbWaveformHandle = 1250201,
        ArbGain = 1250202,
        ArbOffset = 1250203,
        ArbSampleRate = 1250204,
        MaxNumWaveforms = 1250205,
        WaveformQuantum = 1250206,
        MinWaveformSize = 1250207,
        MaxWaveformSize = 1250208,
        DataTransferBlockSize = 1150241,
        FileTransferBlockSize = 1150240,
        DirectDmaEnabled = 1150244,
        DirectDmaWindowAddress = 1150274,
        DirectDmaWindowSize = 1150245,
        OspCicFilterEnabled = 1150257,
        OspCicFilterGain = 1150263,
        OspCicFilterInterpolation = 1150258,
        OspFirFilterEnabled = 1150255,
        OspFirFilterInterpolation = 1150256,
        OspOverflowErrorReporting = 1150268,
        OspOverflowStatus = 1150269,
        OspCarrierEnabled = 1150249,
        OspCarrierFrequency = 1150250,
        OspDataProcessingMode = 1150247,
        OspFirFilterType = 1150253,
        OspFirFilterFlatPassband = 1150261,
        OspFirFilterGaussianBt = 1150262,
        OspFirFilterRaisedCosineAlpha = 1150260,
        OspFirFilterRootRaisedCosineAlpha = 1150259,
        OspEnabled = 1150246,
        OspPreFilterGainI = 1150264,
        OspPreFilterGainQ = 1150265,
        OspPreFilterOffsetI = 1150266,
        OspPreFilterOffsetQ = 1150267,
        OspCarrierPhaseI = 1150251,
        OspCarrierPhaseQ = 1150252,
        OspIqRate = 1150248,
        ArbSequenceHandle = 1250211,
        MaxNumSequences = 1250212,
        MinSequenceLength = 1250213,
        MaxSequenceLength = 1250214,
        MaxLoopCount = 1250215,
        TriggerSource = 1250302,
        TriggerMode = 1150108,
        Synchronization = 1150111,
        LoadImpedance = 1150220,
        AnalogPath = 1150222,
        AnalogFilterEnabled = 1150103,
        FilterCorrectionFrequency = 1150104,
        DigitalFilterEnabled = 1150102,
        DigitalPatternEnabled = 1150101,
        DigitalFilterInterpolationFactor = 1150218,
        DigitalGain = 1150254,
        SyncDutyCycleHigh = 1150105,
        AnalogDataMask = 1150234,
        AnalogStaticValue = 1150235,
        DigitalDataMask = 1150236,
        DigitalStaticValue = 1150237,
        ClockMode = 1150110,
        UpdateClockSource = 1150106,
        RefClockFrequency = 1150107,
        ActualArbSampleRate = 1150109,
        SampleClockAbsoluteDelay = 1150231,
        ExportedSampleClockDivisor = 1150219,
        ExportedSampleClockTimebaseDivisor = 1150230,
        BusType = 1150215,
        VideoWaveformType = 1150216,
        MemorySize = 1150242,
        SerialNumber = 1150243,
        DaqmxTask = 1150221,
        OscillatorPhaseDacValue = 1150232,
        ExternalClockDelayBinaryValue = 1150233,
        GainDacValue = 1150223,
        OffsetDacValue = 1150224,
        OscillatorFreqDacValue = 1150225,
        CalAdcInput = 1150227,
        PreAmplifierAttenuation = 1150228,
        PostAmplifierAttenuation = 1150229,
        CycleCount = 1250350,
        IoSession = 1050322,
        PrimaryError = 1050101,
        SecondaryError = 1050102,
        ErrorElaboration = 1050103,
        /// <summary>
        /// Because this duplicates ChannelCount, iterating Enum.GetValues returns that number
        /// twice.
        /// </summary>
        NumChannels = 1050203,
    }
}
