using System;

namespace DaldaRel.StandardFeatureNames
{
    /// <summary>
    /// List of the available feature names. This <see langword="class"/> provides a constant string for each feature name. 
    /// These constant name contain the clear name of the feature as defined in Standards and Features Naming Convention and each method use the associated constant string.
    /// </summary>
    public class ParameterName{
        /// <summary>
        /// <para><c>Description:</c> "Enable the Frame Rate (in Hertz) as acquisition frame rate. If Frame Rate is not enabled, the maximum possible frame rate is selected."</para>
        /// <para><c>AcquisitionFrameRateEnable</c></para>
        /// </summary>
        public static string AcquisitionFrameRateEnable
        {
            get
            {
                // This is the only name returned as a literal rather than read from a private
                // field, so it is interned and is available even if the private string fields fail
                // to initialise. A caller comparing names should use string equality rather than
                // reference equality, because literal and field-built names can differ in
                // identity.
                return "AcquisitionFrameRateEnable";
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Image Format."</para>
        /// <para><c>ImageFormatControl</c></para>
        /// </summary>
        public static string ImageFormatControl
        {
            get{
                // Every getter below returns a static readonly field, so repeated calls give the
                // same string instance, and its value is fixed once the type has been initialised.
                return ParameterName.imageFormatControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Acquisition of images from the device."</para>
        /// <para><c>AcquisitionControl</c></para>
        /// </summary>
        public static string AcquisitionControl
        {
            get{
                return ParameterName.acquisitionControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Analog Control of the device."</para>
        /// <para><c>AnalogControl</c></para>
        /// </summary>
        public static string AnalogControl
        {
            get{
                return ParameterName.analogControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Device."</para>
        /// <para><c>DeviceControl</c></para>
        /// </summary>
        public static string DeviceControl
        {
            get{
                return ParameterName.deviceControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Look Up Table (LUT) Control."</para>
        /// <para><c>LUTControl</c></para>
        /// </summary>
        public static string LUTControl
        {
            get{
                return ParameterName.lUTControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Color Transformation control. NOTE: This feature set is deprecated."</para>
        /// <para><c>ColorTransformationControl</c></para>
        /// </summary>
        public static string ColorTransformationControl
        {
            get{
                return ParameterName.colorTransformationControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Digital Input and Output control."</para>
        /// <para><c>DigitalIOControl</c></para>
        /// </summary>
        public static string DigitalIOControl
        {
            get{
                return ParameterName.digitalIOControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Counter and Timer control."</para>
        /// <para><c>CounterAndTimerControl</c></para>
        /// </summary>
        public static string CounterAndTimerControl
        {
            get{
                return ParameterName.counterAndTimerControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to all types of action commands."</para>
        /// <para><c>ActionControl</c></para>
        /// </summary>
        public static string ActionControl
        {
            get{
                return ParameterName.actionControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to Camera Events."</para>
        /// <para><c>EventControl</c></para>
        /// </summary>
        public static string EventControl
        {
            get{
                return ParameterName.eventControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Configuration Sets."</para>
        /// <para><c>UserSetControl</c></para>
        /// </summary>
        public static string UserSetControl
        {
            get{
                return ParameterName.userSetControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Sequencer."</para>
        /// <para><c>SequencerControl</c></para>
        /// </summary>
        public static string SequencerControl
        {
            get{
                return ParameterName.sequencerControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the File Access control."</para>
        /// <para><c>FileAccessControl</c></para>
        /// </summary>
        public static string FileAccessControl
        {
            get{
                return ParameterName.fileAccessControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the Chunk data control."</para>
        /// <para><c>ChunkDataControl</c></para>
        /// </summary>
        public static string ChunkDataControl
        {
            get{
                return ParameterName.chunkDataControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Category containing all features related to the transport layer control."</para>
        /// <para><c>TransportLayerControl</c></para>
        /// </summary>
        public static string TransportLayerControl
        {
            get{
                return ParameterName.transportLayerControl;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "GigEVision feature group."</para>
        /// <para><c>GigEVision</c></para>
        /// </summary>
        public static string GigEVision
        {
            get{
                return ParameterName.gigEVision;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Flip horizontally the image sent by the device. The ROI is applied after the flipping."</para>
        /// <para><c>ReverseX</c></para>
        /// </summary>
        public static string ReverseX
        {
            get{
                return ParameterName.reverseX;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Flip vertically the image sent by the device. The ROI is applied after the flipping."</para>
        /// <para><c>ReverseY</c></para>
        /// </summary>
        public static string ReverseY
        {
            get{
                return ParameterName.reverseY;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Acquisition status."</para>
        /// <para><c>AcquisitionStatus</c></para>
        /// </summary>
        public static string AcquisitionStatus
        {
            get{
                return ParameterName.acquisitionStatus;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Activate (if \"True\") or deactivate (if \"False\") the selected LUT(Index)"</para>
        /// <para><c>LUTEnable</c></para>
        /// </summary>
        public static string LUTEnable
        {
            get{
                return ParameterName.lUTEnable;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Enable the Color Transformation Module. The enabled Color Transformation is the one selected with the Color Transformation Selector parameter."</para>
        /// <para><c>ColorTransformationEnable</c></para>
        /// </summary>
        public static string ColorTransformationEnable
        {
            get{
                return ParameterName.colorTransformationEnable;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Set if the Line status is inverted (if True) or straight (if False). For example, if TRUE and the Line Mode is Output, a High Line Status(1) will be applied on the electrical output line"</para>
        /// <para><c>LineInverter</c></para>
        /// </summary>
        public static string LineInverter
        {
            get{
                return ParameterName.lineInverter;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the current status of the selected input or output Line."</para>
        /// <para><c>LineStatus</c></para>
        /// </summary>
        public static string LineStatus
        {
            get{
                return ParameterName.lineStatus;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the value of the selected output Bit."</para>
        /// <para><c>UserOutputValue</c></para>
        /// </summary>
        public static string UserOutputValue
        {
            get{
                return ParameterName.userOutputValue;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Set if the selected Feature are saved in the camera's user set."</para>
        /// <para><c>UserSetFeatureEnable</c></para>
        /// </summary>
        public static string UserSetFeatureEnable
        {
            get{
                return ParameterName.userSetFeatureEnable;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Activates the inclusion of Chunk data in the payload of the image."</para>
        /// <para><c>ChunkModeActive</c></para>
        /// </summary>
        public static string ChunkModeActive
        {
            get{
                return ParameterName.chunkModeActive;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Enable the chunk data indicated by the ChunkSelector"</para>
        /// <para><c>ChunkEnable</c></para>
        /// </summary>
        public static string ChunkEnable
        {
            get{
                return ParameterName.chunkEnable;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Used to determine the endianness of device, returns True if defice endianness is Big, and False for Little Endian"</para>
        /// <para><c>GevDeviceModeIsBigEndian</c></para>
        /// </summary>
        public static string GevDeviceModeIsBigEndian
        {
            get{
                return ParameterName.gevDeviceModeIsBigEndian;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Exposes the optional features supported by the device"</para>
        /// <para><c>GevSupportedOption</c></para>
        /// </summary>
        public static string GevSupportedOption
        {
            get{
                return ParameterName.gevSupportedOption;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns or sets whether the current IP configuration LLA is activated"</para>
        /// <para><c>GevCurrentIPConfigurationLLA</c></para>
        /// </summary>
        public static string GevCurrentIPConfigurationLLA
        {
            get{
                return ParameterName.gevCurrentIPConfigurationLLA;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns or sets whether the current IP configuration DHCP is activated"</para>
        /// <para><c>GevCurrentIPConfigurationDHCP</c></para>
        /// </summary>
        public static string GevCurrentIPConfigurationDHCP
        {
            get{
                return ParameterName.gevCurrentIPConfigurationDHCP;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns or sets whether the current IP configuration persistent IP is activated"</para>
        /// <para><c>GevCurrentIPConfigurationPersistentIP</c></para>
        /// </summary>
        public static string GevCurrentIPConfigurationPersistentIP
        {
            get{
                return ParameterName.gevCurrentIPConfigurationPersistentIP;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates if the device provides the IEEE1588 feature"</para>
        /// <para><c>GevIEEE1588</c></para>
        /// </summary>
        public static string GevIEEE1588
        {
            get{
                return ParameterName.gevIEEE1588;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates if the device uses extended status codes in the GVCP acknowledge packets"</para>
        /// <para><c>GevGVCPExtendedStatusCodes</c></para>
        /// </summary>
        public static string GevGVCPExtendedStatusCodes
        {
            get{
                return ParameterName.gevGVCPExtendedStatusCodes;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the device's GVCP acknowledgement timeout in milliseconds. 0 indicates that the device does not support command pending acknowledgement"</para>
        /// <para><c>GevGVCPPendingAck</c></para>
        /// </summary>
        public static string GevGVCPPendingAck
        {
            get{
                return ParameterName.gevGVCPPendingAck;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Toggles the Heartbeat disable feature on or off"</para>
        /// <para><c>GevGVCPHeartbeatDisable</c></para>
        /// </summary>
        public static string GevGVCPHeartbeatDisable
        {
            get{
                return ParameterName.gevGVCPHeartbeatDisable;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the stream channel to stream continually"</para>
        /// <para><c>GevSCCFGUnconditionalStreaming</c></para>
        /// </summary>
        public static string GevSCCFGUnconditionalStreaming
        {
            get{
                return ParameterName.gevSCCFGUnconditionalStreaming;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns whether the device produces packets with the GEV chunk data format."</para>
        /// <para><c>GevSCCFGExtendedChunkData</c></para>
        /// </summary>
        public static string GevSCCFGExtendedChunkData
        {
            get{
                return ParameterName.gevSCCFGExtendedChunkData;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the sending of a GVSP test packet"</para>
        /// <para><c>GevSCPSFireTestPacket</c></para>
        /// </summary>
        public static string GevSCPSFireTestPacket
        {
            get{
                return ParameterName.gevSCPSFireTestPacket;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the Do Not Fragment bit of the IP header on GVSP packets"</para>
        /// <para><c>GevSCPSDoNotFragment</c></para>
        /// </summary>
        public static string GevSCPSDoNotFragment
        {
            get{
                return ParameterName.gevSCPSDoNotFragment;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns if the device is currently streaming acquired data as big endian. This value is dependent on the GVSP protocol."</para>
        /// <para><c>GevSCPSBigEndian</c></para>
        /// </summary>
        public static string GevSCPSBigEndian
        {
            get{
                return ParameterName.gevSCPSBigEndian;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Start the Acquisition"</para>
        /// <para><c>AcquisitionStart</c></para>
        /// </summary>
        public static string AcquisitionStart
        {
            get{
                return ParameterName.acquisitionStart;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Stop the Acquisition"</para>
        /// <para><c>AcquisitionStop</c></para>
        /// </summary>
        public static string AcquisitionStop
        {
            get{
                return ParameterName.acquisitionStop;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Generates a Software Trigger of the selected trigger type."</para>
        /// <para><c>TriggerSoftware</c></para>
        /// </summary>
        public static string TriggerSoftware
        {
            get{
                return ParameterName.triggerSoftware;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Resets the device"</para>
        /// <para><c>DeviceReset</c></para>
        /// </summary>
        public static string DeviceReset
        {
            get{
                return ParameterName.deviceReset;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Resets the selected counter to its minimum value."</para>
        /// <para><c>CounterReset</c></para>
        /// </summary>
        public static string CounterReset
        {
            get{
                return ParameterName.counterReset;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Load the configuration set corresponding to the one selected with UserSetSelector."</para>
        /// <para><c>UserSetLoad</c></para>
        /// </summary>
        public static string UserSetLoad
        {
            get{
                return ParameterName.userSetLoad;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Save the configuration set corresponding to the one selected with UserSetSelector."</para>
        /// <para><c>UserSetSave</c></para>
        /// </summary>
        public static string UserSetSave
        {
            get{
                return ParameterName.userSetSave;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Loads the selected set"</para>
        /// <para><c>SequencerSetLoad</c></para>
        /// </summary>
        public static string SequencerSetLoad
        {
            get{
                return ParameterName.sequencerSetLoad;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Latches the current timestamp counter into the device timestamp register. This latching doesn’t have any effect on the device timestamp counter."</para>
        /// <para><c>GevTimestampControlLatch</c></para>
        /// </summary>
        public static string GevTimestampControlLatch
        {
            get{
                return ParameterName.gevTimestampControlLatch;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Resets the device clock to 0"</para>
        /// <para><c>GevTimestampControlReset</c></para>
        /// </summary>
        public static string GevTimestampControlReset
        {
            get{
                return ParameterName.gevTimestampControlReset;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the number of taps of the camera analog to digital converter."</para>
        /// <para><c>SensorDigitizationTaps</c></para>
        /// </summary>
        public static string SensorDigitizationTaps
        {
            get{
                return ParameterName.sensorDigitizationTaps;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the behavior of the horizontal binning operation."</para>
        /// <para><c>BinningHorizontalMode</c></para>
        /// </summary>
        public static string BinningHorizontalMode
        {
            get{
                return ParameterName.binningHorizontalMode;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the behavior of the vertical binning operation."</para>
        /// <para><c>BinningVerticalMode</c></para>
        /// </summary>
        public static string BinningVerticalMode
        {
            get{
                return ParameterName.binningVerticalMode;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Pixel format of the insage. This features represent all the information provide by the PFNC. The naming convention used for the symbolic identifiers is as follow: \n{Bit depth per color}{Color Space (R, G, B)}{DataType} \nwhere BitDepthPerColor has the following representation: \n{mandatory number of bits used to code a single pixel (5, 8, 10, 12, 16)}\nIf the pixel value is packed over several bytes the location of the LSB (Least significant bit) must be explicitly specified \nThe LSB can have the following values: \nLSBLast : The LSB is located in the last byte the component belongs to. \nLSBFirst: The LSB is located in the first byte the component belongs to. The symbolic added after the LSB specification indicated the byte the LSB can be found. \n_PackedXXX: the component is packed accros multiple bytes. When components are packed across several bytes as it is often the case with the 10 and 12-bit per component format then the most significant part of the component is located in the first byte while the least significant part of the component is located in the last byte. The label 0, 1, 2, 3, 4, 5, 6, 7 must be added after the LSB specification of the component and indicates the byte order of the component. When the end of a pixel cannot be located in the last byte of the image, padding bits are added between the last bit of a pixel and the last bit of the last byte of a line to align the beginning of one pixel with the beginning of a byte. The last bit of the first byte of a pixel is either located on the left or on the right depending on the Least Significant Bit position specified for the PixelFormat."</para>
        /// <para><c>PixelFormat</c></para>
        /// </summary>
        public static string PixelFormat
        {
            get{
                // This name is a single feature. The long format convention in the summary
                // describes the values the feature takes, not this string.
                return ParameterName.pixelFormat;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates how the pixel is coded."</para>
        /// <para><c>PixelCoding</c></para>
        /// </summary>
        public static string PixelCoding
        {
            get{
                return ParameterName.pixelCoding;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Total size in bits of a pixel of the image."</para>
        /// <para><c>PixelSize</c></para>
        /// </summary>
        public static string PixelSize
        {
            get{
                return ParameterName.pixelSize;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Type of color filter that is applied to the image."</para>
        /// <para><c>PixelColorFilter</c></para>
        /// </summary>
        public static string PixelColorFilter
        {
            get{
                return ParameterName.pixelColorFilter;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which test pattern generator is controlled by the test pattern features."</para>
        /// <para><c>TestPatternGeneratorSelector</c></para>
        /// </summary>
        public static string TestPatternGeneratorSelector
        {
            get{
                return ParameterName.testPatternGeneratorSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the type of test pattern that is generated by the device as image source."</para>
        /// <para><c>TestPattern</c></para>
        /// </summary>
        public static string TestPattern
        {
            get{
                return ParameterName.testPattern;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the device's test image."</para>
        /// <para><c>TestImageSelector</c></para>
        /// </summary>
        public static string TestImageSelector
        {
            get{
                return ParameterName.testImageSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the acquisition mode of the device. It defines mainly the number of frames that will be captured with each Start command. Possible modes are: \n- Single Frame: One Start command results in one Frame being captured.\n- Continuous: One Start command will capture a sequence of Frames without stopping until Stop command is executed. The sequence of Frames of a Multi Frame acquisition stops itself when the AcquisitionFrameCount has been reached.\nThe default AcquisitionMode is SingleFrame"</para>
        /// <para><c>AcquisitionMode</c></para>
        /// </summary>
        public static string AcquisitionMode
        {
            get{
                return ParameterName.acquisitionMode;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which internal acquisition signal to read using AcquisitionStatus."</para>
        /// <para><c>AcquisitionStatusSelector</c></para>
        /// </summary>
        public static string AcquisitionStatusSelector
        {
            get{
                return ParameterName.acquisitionStatusSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the type of trigger to configure. Selected trigger is enabled using the TriggerMode feature."</para>
        /// <para><c>TriggerSelector</c></para>
        /// </summary>
        public static string TriggerSelector
        {
            get{
                return ParameterName.triggerSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls if the selected trigger is active."</para>
        /// <para><c>TriggerMode</c></para>
        /// </summary>
        public static string TriggerMode
        {
            get{
                return ParameterName.triggerMode;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Specifies the internal signal or physical input Line to use as the trigger source. The selected trigger must have its TriggerMode set to On."</para>
        /// <para><c>TriggerSource</c></para>
        /// </summary>
        public static string TriggerSource
        {
            get{
                return ParameterName.triggerSource;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Specifies the activation mode of the trigger."</para>
        /// <para><c>TriggerActivation</c></para>
        /// </summary>
        public static string TriggerActivation
        {
            get{
                return ParameterName.triggerActivation;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the operation mode of the Exposure. Timed: The exposure time will be equal to ExposureTime. TriggerWidth: The exposure time will be equal to the time where the trigger is high."</para>
        /// <para><c>ExposureMode</c></para>
        /// </summary>
        public static string ExposureMode
        {
            get{
                return ParameterName.exposureMode;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the automatic exposure mode when ExposureMode is Timed. The automatic exposure is asynchronous to the reception of the BSL command and can thus take up to 1 sec to be effective."</para>
        /// <para><c>ExposureAuto</c></para>
        /// </summary>
        public static string ExposureAuto
        {
            get{
                return ParameterName.exposureAuto;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the gain to configure."</para>
        /// <para><c>GainSelector</c></para>
        /// </summary>
        public static string GainSelector
        {
            get{
                return ParameterName.gainSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the automatic gain control mode."</para>
        /// <para><c>GainAuto</c></para>
        /// </summary>
        public static string GainAuto
        {
            get{
                return ParameterName.gainAuto;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which Black Level to configure."</para>
        /// <para><c>BlackLevelSelector</c></para>
        /// </summary>
        public static string BlackLevelSelector
        {
            get{
                return ParameterName.blackLevelSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the mode for automatic black level adjustment."</para>
        /// <para><c>BlackLevelAuto</c></para>
        /// </summary>
        public static string BlackLevelAuto
        {
            get{
                return ParameterName.blackLevelAuto;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects what type of ratio to get or set using BalanceRatio"</para>
        /// <para><c>BalanceRatioSelector</c></para>
        /// </summary>
        public static string BalanceRatioSelector
        {
            get{
                return ParameterName.balanceRatioSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the mode for automatic white balancing"</para>
        /// <para><c>BalanceWhiteAuto</c></para>
        /// </summary>
        public static string BalanceWhiteAuto
        {
            get{
                return ParameterName.balanceWhiteAuto;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device type."</para>
        /// <para><c>DeviceType</c></para>
        /// </summary>
        public static string DeviceType
        {
            get{
                return ParameterName.deviceType;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device's scan type."</para>
        /// <para><c>DeviceScanType</c></para>
        /// </summary>
        public static string DeviceScanType
        {
            get{
                return ParameterName.deviceScanType;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device's transport layer type"</para>
        /// <para><c>DeviceTLType</c></para>
        /// </summary>
        public static string DeviceTLType
        {
            get{
                return ParameterName.deviceTLType;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device's current character set used in all its string registers: UTF8 using a byte array, ASCII, etc..."</para>
        /// <para><c>DeviceCharacterSet</c></para>
        /// </summary>
        public static string DeviceCharacterSet
        {
            get{
                return ParameterName.deviceCharacterSet;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device's current control and asynchronous event channel endianness architecture: Big endian or Little endian."</para>
        /// <para><c>DeviceRegistersEndianness</c></para>
        /// </summary>
        public static string DeviceRegistersEndianness
        {
            get{
                return ParameterName.deviceRegistersEndianness;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which temperature can be read from the device using the Device Temperature feature."</para>
        /// <para><c>DeviceTemperatureSelector</c></para>
        /// </summary>
        public static string DeviceTemperatureSelector
        {
            get{
                return ParameterName.deviceTemperatureSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets which LUT (Look Up Table) to address when using the LUT Features."</para>
        /// <para><c>LUTSelector</c></para>
        /// </summary>
        public static string LUTSelector
        {
            get{
                return ParameterName.lUTSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which color transformation module to address with the other Color Transformation Control features. NOTE: This feature set is deprecated."</para>
        /// <para><c>ColorTransformationSelector</c></para>
        /// </summary>
        public static string ColorTransformationSelector
        {
            get{
                return ParameterName.colorTransformationSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which value in the Gain x Gain Matrix is accessed. The feature ColorTransformationValue is used to set the value of the selected element of the matrix. NOTE: This feature set is deprecated."</para>
        /// <para><c>ColorTransformationValueSelector</c></para>
        /// </summary>
        public static string ColorTransformationValueSelector
        {
            get{
                return ParameterName.colorTransformationValueSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the physical line (or pin) of the external device connector which get or set the electrical state of the line.This selects the physical physical line of the connecor for all other Line I/O features until the selected value is changed."</para>
        /// <para><c>LineSelector</c></para>
        /// </summary>
        public static string LineSelector
        {
            get{
                return ParameterName.lineSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls whether the physical line is use as Input or Output. If physical line is unused this is Unavailable"</para>
        /// <para><c>LineMode</c></para>
        /// </summary>
        public static string LineMode
        {
            get{
                return ParameterName.lineMode;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which internal acquisition or I/O source signal to output on the selected Line."</para>
        /// <para><c>LineSource</c></para>
        /// </summary>
        public static string LineSource
        {
            get{
                return ParameterName.lineSource;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Specifies the current electrical configuration of the selected Line"</para>
        /// <para><c>LineFormat</c></para>
        /// </summary>
        public static string LineFormat
        {
            get{
                return ParameterName.lineFormat;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which Bit of the User Output register will be set by UserOutputValue. If multiple bits are available the Bit will select at which index the bit will be set at. If only two bits are selectable the bits are exclusive."</para>
        /// <para><c>UserOutputSelector</c></para>
        /// </summary>
        public static string UserOutputSelector
        {
            get{
                return ParameterName.userOutputSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which Counter to configure."</para>
        /// <para><c>CounterSelector</c></para>
        /// </summary>
        public static string CounterSelector
        {
            get{
                return ParameterName.counterSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Select the events that will be the source to increment the Counter."</para>
        /// <para><c>CounterEventSource</c></para>
        /// </summary>
        public static string CounterEventSource
        {
            get{
                return ParameterName.counterEventSource;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the source that will be used to reset the counter."</para>
        /// <para><c>CounterResetSource</c></para>
        /// </summary>
        public static string CounterResetSource
        {
            get{
                return ParameterName.counterResetSource;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Specifies the activation mode of the signal used to reset the counter."</para>
        /// <para><c>CounterResetActivation</c></para>
        /// </summary>
        public static string CounterResetActivation
        {
            get{
                return ParameterName.counterResetActivation;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the trigger source edge that will be used to increment the counter."</para>
        /// <para><c>CounterTriggerSource</c></para>
        /// </summary>
        public static string CounterTriggerSource
        {
            get{
                return ParameterName.counterTriggerSource;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which Timer to configure."</para>
        /// <para><c>TimerSelector</c></para>
        /// </summary>
        public static string TimerSelector
        {
            get{
                return ParameterName.timerSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the internal source signal that will trigger the counter.Once triggered, the counter does its job (see TimerDelay and Duration)."</para>
        /// <para><c>TimerTriggerSource</c></para>
        /// </summary>
        public static string TimerTriggerSource
        {
            get{
                return ParameterName.timerTriggerSource;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Specifies the activation mode of the TimerTriggerSource signal."</para>
        /// <para><c>TimerTriggerActivation</c></para>
        /// </summary>
        public static string TimerTriggerActivation
        {
            get{
                return ParameterName.timerTriggerActivation;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which Event to signal to the host application."</para>
        /// <para><c>EventSelector</c></para>
        /// </summary>
        public static string EventSelector
        {
            get{
                return ParameterName.eventSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Activates the notification mode of the event."</para>
        /// <para><c>EventNotification</c></para>
        /// </summary>
        public static string EventNotification
        {
            get{
                return ParameterName.eventNotification;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the User Set to load, save or configure."</para>
        /// <para><c>UserSetSelector</c></para>
        /// </summary>
        public static string UserSetSelector
        {
            get{
                return ParameterName.userSetSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the  User Set feature default value to be configured."</para>
        /// <para><c>UserSetDefault</c></para>
        /// </summary>
        public static string UserSetDefault
        {
            get{
                return ParameterName.userSetDefault;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the  User Set from which loading is done on startup. If no selector value is provided the value set in the user set default feature will be loaded"</para>
        /// <para><c>UserSetDefaultSelector</c></para>
        /// </summary>
        public static string UserSetDefaultSelector
        {
            get{
                return ParameterName.userSetDefaultSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the camera features to include in the User Set feature. Setting the UserSetFeatureSelector to Standard Camera Features will include all the camera features described in the User Set Control chapter of the Standard Feature naming convention."</para>
        /// <para><c>UserSetFeatureSelector</c></para>
        /// </summary>
        public static string UserSetFeatureSelector
        {
            get{
                return ParameterName.userSetFeatureSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects a source from which to get the Name of a file in the device file system"</para>
        /// <para><c>FileSelector</c></para>
        /// </summary>
        public static string FileSelector
        {
            get{
                return ParameterName.fileSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the target operation for the selected file in the device."</para>
        /// <para><c>FileOperationSelector</c></para>
        /// </summary>
        public static string FileOperationSelector
        {
            get{
                return ParameterName.fileOperationSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the access mode in which a file is opened in the device."</para>
        /// <para><c>FileOpenMode</c></para>
        /// </summary>
        public static string FileOpenMode
        {
            get{
                return ParameterName.fileOpenMode;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the access mode in which asource file has been opened or attempted to be opened."</para>
        /// <para><c>FileOperationStatus</c></para>
        /// </summary>
        public static string FileOperationStatus
        {
            get{
                return ParameterName.fileOperationStatus;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which Chunk to enable or disable. All Chunk are appended to the data payload of a buffer in the order defined in the Chunk Layout section below. \nRefer to the Payload Types section of for a description of each Chunk."</para>
        /// <para><c>ChunkSelector</c></para>
        /// </summary>
        public static string ChunkSelector
        {
            get{
                return ParameterName.chunkSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the PixelFormat of the image (at the time the image was acquired). \nThis is useful if ReverseX or ReverseY has been turned on which could affect the reported pixel order."</para>
        /// <para><c>ChunkPixelFormat</c></para>
        /// </summary>
        public static string ChunkPixelFormat
        {
            get{
                return ParameterName.chunkPixelFormat;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the class of the GigE device."</para>
        /// <para><c>GevDeviceClass</c></para>
        /// </summary>
        public static string GevDeviceClass
        {
            get{
                return ParameterName.gevDeviceClass;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the character set used by the control channel."</para>
        /// <para><c>GevDeviceModeCharacterSet</c></para>
        /// </summary>
        public static string GevDeviceModeCharacterSet
        {
            get{
                return ParameterName.gevDeviceModeCharacterSet;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the physical link configuration to use."</para>
        /// <para><c>GevPhysicalLinkConfiguration</c></para>
        /// </summary>
        public static string GevPhysicalLinkConfiguration
        {
            get{
                return ParameterName.gevPhysicalLinkConfiguration;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the physical link configuration currently in use."</para>
        /// <para><c>GevCurrentPhysicalLinkConfiguration</c></para>
        /// </summary>
        public static string GevCurrentPhysicalLinkConfiguration
        {
            get{
                return ParameterName.gevCurrentPhysicalLinkConfiguration;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the optional feature to inquire about."</para>
        /// <para><c>GevSupportedOptionSelector</c></para>
        /// </summary>
        public static string GevSupportedOptionSelector
        {
            get{
                return ParameterName.gevSupportedOptionSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the current status of the IP configuration on the device."</para>
        /// <para><c>GevIPConfigurationStatus</c></para>
        /// </summary>
        public static string GevIPConfigurationStatus
        {
            get{
                return ParameterName.gevIPConfigurationStatus;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the accuracy of the clock running on the device."</para>
        /// <para><c>GevIEEE1588ClockAccuracy</c></para>
        /// </summary>
        public static string GevIEEE1588ClockAccuracy
        {
            get{
                return ParameterName.gevIEEE1588ClockAccuracy;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates if the clock running on the device is using the IEEE1588 clock"</para>
        /// <para><c>GevIEEE1588Status</c></para>
        /// </summary>
        public static string GevIEEE1588Status
        {
            get{
                return ParameterName.gevIEEE1588Status;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the extended status code to inquire about."</para>
        /// <para><c>GevGVCPExtendedStatusCodesSelector</c></para>
        /// </summary>
        public static string GevGVCPExtendedStatusCodesSelector
        {
            get{
                return ParameterName.gevGVCPExtendedStatusCodesSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the interface current status as control access owner"</para>
        /// <para><c>GevCCP</c></para>
        /// </summary>
        public static string GevCCP
        {
            get{
                return ParameterName.gevCCP;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the direction of the streaming from the device. This should be set to Transmitter since the GigE device is the stream transmitter and the host application is the stream receiver."</para>
        /// <para><c>GevSCPDirection</c></para>
        /// </summary>
        public static string GevSCPDirection
        {
            get{
                return ParameterName.gevSCPDirection;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the acquisition frame rate to the specified value (in Hertz)."</para>
        /// <para><c>AcquisitionFrameRate</c></para>
        /// </summary>
        public static string AcquisitionFrameRate
        {
            get{
                return ParameterName.acquisitionFrameRate;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Specifies the delay in microseconds (us) to apply after the trigger reception before effectively activating it."</para>
        /// <para><c>TriggerDelay</c></para>
        /// </summary>
        public static string TriggerDelay
        {
            get{
                return ParameterName.triggerDelay;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the Exposure time when ExposureMode is Timed and ExposureAuto is off. This controls the duration where the photosensitive cells are exposed to light."</para>
        /// <para><c>ExposureTime</c></para>
        /// </summary>
        public static string ExposureTime
        {
            get{
                return ParameterName.exposureTime;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the selected gain as an absolute physical value. This is an amplification factor applied to the video signal."</para>
        /// <para><c>Gain</c></para>
        /// </summary>
        public static string Gain
        {
            get{
                return ParameterName.gain;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects which video level to control. DisplayResult: This sets the black level offset in digitized DN and the output of the ADC will be clipped at zero DN."</para>
        /// <para><c>BlackLevel</c></para>
        /// </summary>
        public static string BlackLevel
        {
            get{
                return ParameterName.blackLevel;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls ratio of the selected color component to the Green component. BalanceRatioSelector is used to select the component."</para>
        /// <para><c>BalanceRatio</c></para>
        /// </summary>
        public static string BalanceRatio
        {
            get{
                return ParameterName.balanceRatio;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the gamma correction of pixel intensity."</para>
        /// <para><c>Gamma</c></para>
        /// </summary>
        public static string Gamma
        {
            get{
                return ParameterName.gamma;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device’s temperature in degree Celsius (°C). \nThe device must be specific enough in its documentation to describe the location of the temperature sensor (e.g., Ambient, Sensor, Housing, etc.)."</para>
        /// <para><c>DeviceTemperature</c></para>
        /// </summary>
        public static string DeviceTemperature
        {
            get{
                return ParameterName.deviceTemperature;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the value of the selected element of the selected Color Transformation Gain Matrix. ColorTransformationValueSelector is used to select the element of the matrix. NOTE: This feature set is deprecated."</para>
        /// <para><c>ColorTransformationValue</c></para>
        /// </summary>
        public static string ColorTransformationValue
        {
            get{
                return ParameterName.colorTransformationValue;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the duration (in microseconds) of the timer pulse.\nWhen the timer is in overlapped mode the pulse is generated after a delay specified by the TimerDelay (please refer to that feature for a description of overlapped mode).\nThe duration is applied to all timer pulses when the TimerDelay is active."</para>
        /// <para><c>TimerDuration</c></para>
        /// </summary>
        public static string TimerDuration
        {
            get{
                return ParameterName.timerDuration;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Control the delay (in microseconds) between the trigger of the timer and the actual start of the timer pulse.\nThe delay is applied to all timer pulses when the TimerDuration is active."</para>
        /// <para><c>TimerDelay</c></para>
        /// </summary>
        public static string TimerDelay
        {
            get{
                return ParameterName.timerDelay;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the Exposure time (in microseconds) used to capture the associated image. This is the actual Exposure time used by the device and may be different to the value programmed by at the time the capture was made."</para>
        /// <para><c>ChunkExposureTime</c></para>
        /// </summary>
        public static string ChunkExposureTime
        {
            get{
                return ParameterName.chunkExposureTime;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the gain used to capture the associated image."</para>
        /// <para><c>ChunkGain</c></para>
        /// </summary>
        public static string ChunkGain
        {
            get{
                return ParameterName.chunkGain;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Effective width of the sensor in pixels."</para>
        /// <para><c>SensorWidth</c></para>
        /// </summary>
        public static string SensorWidth
        {
            get{
                return ParameterName.sensorWidth;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Effective height of the sensor in pixels."</para>
        /// <para><c>SensorHeight</c></para>
        /// </summary>
        public static string SensorHeight
        {
            get{
                return ParameterName.sensorHeight;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Maximum width (in pixels) of the image. \nThis dimension includes all pixels available on the sensor which may not necessarily be exposed to light. \nPixels values that are not exposed to light are sometimes used as a reference to remove row or column noise when processing the images acquired by the sensor. \nAs a result, pixels that are not exposed to light may not be directly visible in the image produced by the device. \nConstant WidthMax is the same as Width in implementations that does not have light insensitive pixels around the image."</para>
        /// <para><c>WidthMax</c></para>
        /// </summary>
        public static string WidthMax
        {
            get{
                return ParameterName.widthMax;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Maximum height (in pixels) of the image. \nThis dimension includes all pixels available on the sensor which may not necessarily be exposed to light. \nPixels values that are not exposed to light are sometimes used as a reference to remove row or column noise when processing the images acquired by the sensor. \nAs a result, pixels that are not exposed to light may not be directly visible in the image produced by the device. \nConstant HeightMax is the same as Height in implementations that do not have light insensitive pixels around the image."</para>
        /// <para><c>HeightMax</c></para>
        /// </summary>
        public static string HeightMax
        {
            get{
                return ParameterName.heightMax;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Width of the image region (in pixels) including all horizontal binning or decimation that may have been applied."</para>
        /// <para><c>Width</c></para>
        /// </summary>
        public static string Width
        {
            get{
                return ParameterName.width;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Height of the image region (in pixels) including all vertical binning or decimation that may have been applied."</para>
        /// <para><c>Height</c></para>
        /// </summary>
        public static string Height
        {
            get{
                return ParameterName.height;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Horizontal offset (in pixels) from the origin of the sensor to the origin of the Image ROI"</para>
        /// <para><c>OffsetX</c></para>
        /// </summary>
        public static string OffsetX
        {
            get{
                return ParameterName.offsetX;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Vertical offset (in pixels) from the origin of the sensor to the origin of the Image ROI."</para>
        /// <para><c>OffsetY</c></para>
        /// </summary>
        public static string OffsetY
        {
            get{
                return ParameterName.offsetY;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Horizontal binning factor."</para>
        /// <para><c>BinningHorizontal</c></para>
        /// </summary>
        public static string BinningHorizontal
        {
            get{
                return ParameterName.binningHorizontal;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Vertical binning factor."</para>
        /// <para><c>BinningVertical</c></para>
        /// </summary>
        public static string BinningVertical
        {
            get{
                return ParameterName.binningVertical;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Horizontal subsampling of the image."</para>
        /// <para><c>DecimationHorizontal</c></para>
        /// </summary>
        public static string DecimationHorizontal
        {
            get{
                return ParameterName.decimationHorizontal;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Vertical subsampling of the image."</para>
        /// <para><c>DecimationVertical</c></para>
        /// </summary>
        public static string DecimationVertical
        {
            get{
                return ParameterName.decimationVertical;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Minimum value measured in all pixels of the last acquired image."</para>
        /// <para><c>PixelDynamicRangeMin</c></para>
        /// </summary>
        public static string PixelDynamicRangeMin
        {
            get{
                return ParameterName.pixelDynamicRangeMin;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Maximum value measured in all pixels of the last acquired image."</para>
        /// <para><c>PixelDynamicRangeMax</c></para>
        /// </summary>
        public static string PixelDynamicRangeMax
        {
            get{
                return ParameterName.pixelDynamicRangeMax;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Number of frames to acquire in MultiFrame Acquisition mode."</para>
        /// <para><c>AcquisitionFrameCount</c></para>
        /// </summary>
        public static string AcquisitionFrameCount
        {
            get{
                return ParameterName.acquisitionFrameCount;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the major version of the Device Transport Layer."</para>
        /// <para><c>DeviceTLVersionMajor</c></para>
        /// </summary>
        public static string DeviceTLVersionMajor
        {
            get{
                return ParameterName.deviceTLVersionMajor;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the minor version of the Device Transport Layer."</para>
        /// <para><c>DeviceTLVersionMinor</c></para>
        /// </summary>
        public static string DeviceTLVersionMinor
        {
            get{
                return ParameterName.deviceTLVersionMinor;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the maximum throughput available on the device connection line in bits per second."</para>
        /// <para><c>DeviceMaxThroughput</c></para>
        /// </summary>
        public static string DeviceMaxThroughput
        {
            get{
                return ParameterName.deviceMaxThroughput;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the bandwidth of the data that will be streamed out of the device. The bandwidth available can vary depend on the cameralink configuration and the number of cameras connected to a device and bandwidth used by other devices in the network."</para>
        /// <para><c>DeviceLinkThroughputLimit</c></para>
        /// </summary>
        public static string DeviceLinkThroughputLimit
        {
            get{
                return ParameterName.deviceLinkThroughputLimit;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Control the index (or coefficient) of the LUT (Look Up Table) to configure."</para>
        /// <para><c>LUTIndex</c></para>
        /// </summary>
        public static string LUTIndex
        {
            get{
                return ParameterName.lUTIndex;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns or sets the value at entry LUTIndex of the LUT selected by LUTSelector."</para>
        /// <para><c>LUTValue</c></para>
        /// </summary>
        public static string LUTValue
        {
            get{
                return ParameterName.lUTValue;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the status of all the physical input and output lines of the device."</para>
        /// <para><c>LineStatusAll</c></para>
        /// </summary>
        public static string LineStatusAll
        {
            get{
                return ParameterName.lineStatusAll;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the value for all the User Output signals"</para>
        /// <para><c>UserOutputValueAll</c></para>
        /// </summary>
        public static string UserOutputValueAll
        {
            get{
                return ParameterName.userOutputValueAll;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the writable value for all the User Output signals"</para>
        /// <para><c>UserOutputValueAllMask</c></para>
        /// </summary>
        public static string UserOutputValueAllMask
        {
            get{
                return ParameterName.userOutputValueAllMask;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the current value of the selected counter."</para>
        /// <para><c>CounterValue</c></para>
        /// </summary>
        public static string CounterValue
        {
            get{
                return ParameterName.counterValue;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Sets the duration (or width) of the counter pulses."</para>
        /// <para><c>CounterDuration</c></para>
        /// </summary>
        public static string CounterDuration
        {
            get{
                return ParameterName.counterDuration;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Key for device authentication of the action command to be sent."</para>
        /// <para><c>ActionDeviceKey</c></para>
        /// </summary>
        public static string ActionDeviceKey
        {
            get{
                return ParameterName.actionDeviceKey;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Index of the action slot to modify. Each action slot contains one set of action signal parameters (Key, Mask, etc...)."</para>
        /// <para><c>ActionSelector</c></para>
        /// </summary>
        public static string ActionSelector
        {
            get{
                return ParameterName.actionSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Mask of the devices concerned by the action command to be sent."</para>
        /// <para><c>ActionGroupMask</c></para>
        /// </summary>
        public static string ActionGroupMask
        {
            get{
                return ParameterName.actionGroupMask;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Key for group authentication of the action command to be sent."</para>
        /// <para><c>ActionGroupKey</c></para>
        /// </summary>
        public static string ActionGroupKey
        {
            get{
                return ParameterName.actionGroupKey;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the offset of the access to the currently selected file."</para>
        /// <para><c>FileAccessOffset</c></para>
        /// </summary>
        public static string FileAccessOffset
        {
            get{
                return ParameterName.fileAccessOffset;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the size of the data chunk to access in the currently selected file."</para>
        /// <para><c>FileAccessLength</c></para>
        /// </summary>
        public static string FileAccessLength
        {
            get{
                return ParameterName.fileAccessLength;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the status of the last access to the selected file in the device."</para>
        /// <para><c>FileOperationResult</c></para>
        /// </summary>
        public static string FileOperationResult
        {
            get{
                return ParameterName.fileOperationResult;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the size in bytes of the selected file of the device."</para>
        /// <para><c>FileSize</c></para>
        /// </summary>
        public static string FileSize
        {
            get{
                return ParameterName.fileSize;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the OffsetX (in pixels) of the associated image this Chunk data was generated from. \nThis is used for cases where the Image ROI was modified between the time the image was acquired and the end of the transfer of the image. This could happen if a new ROI was programmed between the beginning of the acquisition and the end of the transfer of the image."</para>
        /// <para><c>ChunkOffsetX</c></para>
        /// </summary>
        public static string ChunkOffsetX
        {
            get{
                return ParameterName.chunkOffsetX;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the OffsetY (in pixels) of the associated image this Chunk data was generated from. \nThis is used for cases where the Image ROI was modified between the time the image was acquired and the end of the transfer of the image. This could happen if a new ROI was programmed between the beginning of the acquisition and the end of the transfer of the image."</para>
        /// <para><c>ChunkOffsetY</c></para>
        /// </summary>
        public static string ChunkOffsetY
        {
            get{
                return ParameterName.chunkOffsetY;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the Width (in pixels) of the associated image this Chunk data was generate from. \nThis is used for cases where the Image ROI was modified between the time the image was acquired and the end of the transfer of the image. This could happen if a new ROI was programmed between the beginning of the acquisition and the end of the transfer of the image."</para>
        /// <para><c>ChunkWidth</c></para>
        /// </summary>
        public static string ChunkWidth
        {
            get{
                return ParameterName.chunkWidth;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the Height (in pixels) of the associated image this Chunk data was generate from. \nThis is used for cases where the Image ROI was modified between the time the image was acquired and the end of the transfer of the image. This could happen if a new ROI was programmed between the beginning of the acquisition and the end of the transfer of the image."</para>
        /// <para><c>ChunkHeight</c></para>
        /// </summary>
        public static string ChunkHeight
        {
            get{
                return ParameterName.chunkHeight;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the minimum grey level (in DN) measured in all pixels of the image (at the time the image was acquired). If the pixel values are packed inside Data Detinations inside the buffer, it may be required to multiply ChunkPixelDynamicRangeMin by (1 /8) and (1/255) to normalize the value taking into account the endianness of the data within the device and the Data Destination. Normalized versions of ChunkPixelDynamicRangeMin will be provided if required."</para>
        /// <para><c>ChunkPixelDynamicRangeMin</c></para>
        /// </summary>
        public static string ChunkPixelDynamicRangeMin
        {
            get{
                return ParameterName.chunkPixelDynamicRangeMin;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the maximum grey level (in DN) measured in all pixels of the image (at the time the image was acquired). If the pixel values are packed inside Data Detinations inside the buffer, it may be required to multiply ChunkPixelDynamicRange by (1/8) and (1/255) to normalize the value taking into account the endianness of the data within the device and the Data Destination. Normalized versions of ChunkPixelDynamicRangeMax will be provided if required."</para>
        /// <para><c>ChunkPixelDynamicRangeMax</c></para>
        /// </summary>
        public static string ChunkPixelDynamicRangeMax
        {
            get{
                return ParameterName.chunkPixelDynamicRangeMax;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the Timestamp of the image this Chunk data was generated from. The returned value is the value in the device at the time when image started to be transfered. This is useful in order to be able to determine the precise time the image was acquired (the time when the image acquisition was started)."</para>
        /// <para><c>ChunkTimestamp</c></para>
        /// </summary>
        public static string ChunkTimestamp
        {
            get{
                return ParameterName.chunkTimestamp;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the Line Status Bits for all the physical input and output lines of the device."</para>
        /// <para><c>ChunkLineStatusAll</c></para>
        /// </summary>
        public static string ChunkLineStatusAll
        {
            get{
                return ParameterName.chunkLineStatusAll;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns if the TL registers have been locked using the TLParamsLocked command"</para>
        /// <para><c>TLParamsLocked</c></para>
        /// </summary>
        public static string TLParamsLocked
        {
            get{
                return ParameterName.tLParamsLocked;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns payload size up to and including the selected chunk"</para>
        /// <para><c>PayloadSize</c></para>
        /// </summary>
        public static string PayloadSize
        {
            get{
                return ParameterName.payloadSize;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Major Publishing Version of the GigE Vision specification supported by the device"</para>
        /// <para><c>GevVersionMajor</c></para>
        /// </summary>
        public static string GevVersionMajor
        {
            get{
                return ParameterName.gevVersionMajor;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Minor Publishing Version of the GigE Vision specification supported by the device"</para>
        /// <para><c>GevVersionMinor</c></para>
        /// </summary>
        public static string GevVersionMinor
        {
            get{
                return ParameterName.gevVersionMinor;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the number of currently active links on the device. Valid range is from 1 to GevNumberOfInterfaces"</para>
        /// <para><c>GevActiveLinkCount</c></para>
        /// </summary>
        public static string GevActiveLinkCount
        {
            get{
                return ParameterName.gevActiveLinkCount;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the network interface index to use."</para>
        /// <para><c>GevInterfaceSelector</c></para>
        /// </summary>
        public static string GevInterfaceSelector
        {
            get{
                return ParameterName.gevInterfaceSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Link speed of the network interface in Mb/s."</para>
        /// <para><c>GevLinkSpeed</c></para>
        /// </summary>
        public static string GevLinkSpeed
        {
            get{
                return ParameterName.gevLinkSpeed;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the MAC address of the currently controlled network interface."</para>
        /// <para><c>GevMACAddress</c></para>
        /// </summary>
        public static string GevMACAddress
        {
            get{
                return ParameterName.gevMACAddress;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Return the IP address of the currently controlled network interface"</para>
        /// <para><c>GevCurrentIPAddress</c></para>
        /// </summary>
        public static string GevCurrentIPAddress
        {
            get{
                return ParameterName.gevCurrentIPAddress;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Return the subnet mask of the currently controlled network interface"</para>
        /// <para><c>GevCurrentSubnetMask</c></para>
        /// </summary>
        public static string GevCurrentSubnetMask
        {
            get{
                return ParameterName.gevCurrentSubnetMask;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Return the Gateway address of the currently controlled network interface"</para>
        /// <para><c>GevCurrentDefaultGateway</c></para>
        /// </summary>
        public static string GevCurrentDefaultGateway
        {
            get{
                return ParameterName.gevCurrentDefaultGateway;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Provides the number of interfaces available in the device."</para>
        /// <para><c>GevNumberOfInterfaces</c></para>
        /// </summary>
        public static string GevNumberOfInterfaces
        {
            get{
                return ParameterName.gevNumberOfInterfaces;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the current IP address of the selected network interface. The network interface must be set with GevInterfaceSelector."</para>
        /// <para><c>GevPersistentIPAddress</c></para>
        /// </summary>
        public static string GevPersistentIPAddress
        {
            get{
                return ParameterName.gevPersistentIPAddress;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the current subnet mask of the selected network interface. The network interface must be set with GevInterfaceSelector."</para>
        /// <para><c>GevPersistentSubnetMask</c></para>
        /// </summary>
        public static string GevPersistentSubnetMask
        {
            get{
                return ParameterName.gevPersistentSubnetMask;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the current default gateway of the selected network interface. The network interface must be set with GevInterfaceSelector."</para>
        /// <para><c>GevPersistentDefaultGateway</c></para>
        /// </summary>
        public static string GevPersistentDefaultGateway
        {
            get{
                return ParameterName.gevPersistentDefaultGateway;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Provides the number of message channels on GevInterface[1]. The user must open its control using GevSCPHostPort[1]."</para>
        /// <para><c>GevMessageChannelCount</c></para>
        /// </summary>
        public static string GevMessageChannelCount
        {
            get{
                return ParameterName.gevMessageChannelCount;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Provides the number of stream channels supported by the device."</para>
        /// <para><c>GevStreamChannelCount</c></para>
        /// </summary>
        public static string GevStreamChannelCount
        {
            get{
                return ParameterName.gevStreamChannelCount;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the heartbeat timeout in milliseconds."</para>
        /// <para><c>GevHeartbeatTimeout</c></para>
        /// </summary>
        public static string GevHeartbeatTimeout
        {
            get{
                return ParameterName.gevHeartbeatTimeout;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the number of timestamp clock ticks in 1 second. The frequency in Hz."</para>
        /// <para><c>GevTimestampTickFrequency</c></para>
        /// </summary>
        public static string GevTimestampTickFrequency
        {
            get{
                return ParameterName.gevTimestampTickFrequency;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the latched value of timestamp counter. Refer to the Timestamp section for detailed behaviour."</para>
        /// <para><c>GevTimestampValue</c></para>
        /// </summary>
        public static string GevTimestampValue
        {
            get{
                return ParameterName.gevTimestampValue;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates and allows to change the device GVCP pending-ack timeout in milliseconds. Refer to the GigE Vision specification for complete behavior."</para>
        /// <para><c>GevGVCPPendingTimeout</c></para>
        /// </summary>
        public static string GevGVCPPendingTimeout
        {
            get{
                return ParameterName.gevGVCPPendingTimeout;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the socket used by the application for primary application."</para>
        /// <para><c>GevPrimaryApplicationSocket</c></para>
        /// </summary>
        public static string GevPrimaryApplicationSocket
        {
            get{
                return ParameterName.gevPrimaryApplicationSocket;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the application IP address the camera should connect to for primary application."</para>
        /// <para><c>GevPrimaryApplicationIPAddress</c></para>
        /// </summary>
        public static string GevPrimaryApplicationIPAddress
        {
            get{
                return ParameterName.gevPrimaryApplicationIPAddress;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the primary application connection port used by the device to send event commands to fulfil the GigE Vision primary application discovery procedure. Setting GevMCPHostPort to 0 will close the connection."</para>
        /// <para><c>GevMCPHostPort</c></para>
        /// </summary>
        public static string GevMCPHostPort
        {
            get{
                return ParameterName.gevMCPHostPort;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the destination IP address for the Message channel.The Destination IP Address is an absolute value and does not depend on the network interface index that will be used to send the message command. For the device to be compliant with the GigE Vision specification, the message stream destination IP address should be the same as the primary application IP address."</para>
        /// <para><c>GevMCDA</c></para>
        /// </summary>
        public static string GevMCDA
        {
            get{
                return ParameterName.gevMCDA;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the transmission timeout when waiting for an acknowledge to be received."</para>
        /// <para><c>GevMCTT</c></para>
        /// </summary>
        public static string GevMCTT
        {
            get{
                return ParameterName.gevMCTT;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the number of retry attempts if for some reason the transmission fail (e.g. if ack timeout have expired)."</para>
        /// <para><c>GevMCRC</c></para>
        /// </summary>
        public static string GevMCRC
        {
            get{
                return ParameterName.gevMCRC;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the event channel packet size (in bytes)."</para>
        /// <para><c>GevMCSP</c></para>
        /// </summary>
        public static string GevMCSP
        {
            get{
                return ParameterName.gevMCSP;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Selects the stream channel to configure."</para>
        /// <para><c>GevStreamChannelSelector</c></para>
        /// </summary>
        public static string GevStreamChannelSelector
        {
            get{
                return ParameterName.gevStreamChannelSelector;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the index of the source network interface to use for the stream channel."</para>
        /// <para><c>GevSCPInterfaceIndex</c></para>
        /// </summary>
        public static string GevSCPInterfaceIndex
        {
            get{
                return ParameterName.gevSCPInterfaceIndex;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "If non-zero, this provides the GigE Vision logical link -stream channel- destination port for the stream channel being queried. If zero, the stream destination channel is unconditionnaly connected. Otherwise, the specified streaming host channel is selectively connected."</para>
        /// <para><c>GevSCPHostPort</c></para>
        /// </summary>
        public static string GevSCPHostPort
        {
            get{
                return ParameterName.gevSCPHostPort;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Special Features Packet size"</para>
        /// <para><c>GevSCPSPacketSize</c></para>
        /// </summary>
        public static string GevSCPSPacketSize
        {
            get{
                return ParameterName.gevSCPSPacketSize;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the delay to insert between each packet sent on the stream channel. The channel must have been selected with GevStreamChannelSelector."</para>
        /// <para><c>GevSCPD</c></para>
        /// </summary>
        public static string GevSCPD
        {
            get{
                return ParameterName.gevSCPD;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the destination IP address for the selected stream channel."</para>
        /// <para><c>GevSCDA</c></para>
        /// </summary>
        public static string GevSCDA
        {
            get{
                return ParameterName.gevSCDA;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the source port of the selected stream channel."</para>
        /// <para><c>GevSCSP</c></para>
        /// </summary>
        public static string GevSCSP
        {
            get{
                return ParameterName.gevSCSP;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Control all the entries of the LUT (Look Up Table)selected by LUTSelector."</para>
        /// <para><c>LUTValueAll</c></para>
        /// </summary>
        public static string LUTValueAll
        {
            get{
                return ParameterName.lUTValueAll;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Controls the data buffer of the selected and open file in the device. The length of the buffer to write is set by FileAccessLength, the offset within the file is set by FileAccessOffset, and the selected file is set by FileSelector."</para>
        /// <para><c>FileAccessBuffer</c></para>
        /// </summary>
        public static string FileAccessBuffer
        {
            get{
                return ParameterName.fileAccessBuffer;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the name of the device manufacturer"</para>
        /// <para><c>DeviceVendorName</c></para>
        /// </summary>
        public static string DeviceVendorName
        {
            get{
                return ParameterName.deviceVendorName;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device model identifier."</para>
        /// <para><c>DeviceModelName</c></para>
        /// </summary>
        public static string DeviceModelName
        {
            get{
                return ParameterName.deviceModelName;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns extended manufacturer specific information about the device."</para>
        /// <para><c>DeviceManufacturerInfo</c></para>
        /// </summary>
        public static string DeviceManufacturerInfo
        {
            get{
                return ParameterName.deviceManufacturerInfo;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the version of the device."</para>
        /// <para><c>DeviceVersion</c></para>
        /// </summary>
        public static string DeviceVersion
        {
            get{
                return ParameterName.deviceVersion;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the version of the firmware embedded in the device."</para>
        /// <para><c>DeviceFirmwareVersion</c></para>
        /// </summary>
        public static string DeviceFirmwareVersion
        {
            get{
                return ParameterName.deviceFirmwareVersion;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device serial number."</para>
        /// <para><c>DeviceSerialNumber</c></para>
        /// </summary>
        public static string DeviceSerialNumber
        {
            get{
                return ParameterName.deviceSerialNumber;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device identifier."</para>
        /// <para><c>DeviceID</c></para>
        /// </summary>
        public static string DeviceID
        {
            get{
                return ParameterName.deviceID;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Returns the device user-programmable identifier."</para>
        /// <para><c>DeviceUserID</c></para>
        /// </summary>
        public static string DeviceUserID
        {
            get{
                return ParameterName.deviceUserID;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the first URL to the XML device description file. The first URL is mandatory and indicates the first XML device description file location on the local or a remote storage medium."</para>
        /// <para><c>GevFirstURL</c></para>
        /// </summary>
        public static string GevFirstURL
        {
            get{
                return ParameterName.gevFirstURL;
            }
        }

        /// <summary>
        /// <para><c>Description:</c> "Indicates the second URL to the XML device description file. The second URL is optional and will only be read in the case the first URL points to a zip archive. The second URL indicates the second XML device description file location on the local or a remote storage medium."</para>
        /// <para><c>GevSecondURL</c></para>
        /// </summary>
        public static string GevSecondURL
        {
            get{
                return ParameterName.gevSecondURL;
            }
        }

        #region Private Constructor
        /// <summary>
        /// The constructor is private, so the class cannot be instantiated. All names are reached
        /// through the static properties.
        /// </summary>
        private ParameterName(){

        }
        #endregion

        #region Private Strings
        /// <summary>
        /// Each field is built with new string(char*), which copies characters from the pointer up
        /// to the first null character into a new managed string. After this line the returned
        /// pointer is no longer referenced, so the field does not depend on that memory staying
        /// valid. All these initialisers run in textual order during type initialisation, before
        /// any of these fields is first read. If one of the calls throws, the type fails to
        /// initialise, and every later use of ParameterName (including AcquisitionFrameRateEnable)
        /// throws TypeInitializationException.
        /// </summary>
        private static unsafe readonly string imageFormatControl = new string(Module1.bhs());
        /// <summary>
        /// Each field is paired one-to-one with its public property above, through the getter that
        /// returns it. When adding a name, add both the property and its field; a property whose
        /// field is missing will not compile.
        /// </summary>
        private static unsafe readonly string acquisitionControl = new string(Module1.bht());
        private static unsafe readonly string analogControl = new string(Module1.bhu());
        private static unsafe readonly string deviceControl = new string(Module1.bhv());
        private static unsafe readonly string lUTControl = new string(Module1.bhw());
        private static unsafe readonly string colorTransformationControl = new string(Module1.bhx());
        private static unsafe readonly string digitalIOControl = new string(Module1.bhy());
        private static unsafe readonly string counterAndTimerControl = new string(Module1.bhz());
        private static unsafe readonly string actionControl = new string(Module1.bia());
        private static unsafe readonly string eventControl = new string(Module1.bib());
        private static unsafe readonly string userSetControl = new string(Module1.bic());
        private static unsafe readonly string sequencerControl = new string(Module1.bid());
        private static unsafe readonly string fileAccessControl = new string(Module1.bie());
        private static unsafe readonly string chunkDataControl = new string(Module1.bif());
        private static unsafe readonly string transportLayerControl = new string(Module1.big());
        private static unsafe readonly string gigEVision = new string(Module1.bih());
        private static unsafe readonly string reverseX = new string(Module1.bii());
        private static unsafe readonly string reverseY = new string(Module1.bij());
        private static unsafe readonly string acquisitionStatus = new string(Module1.bik());
        private static unsafe readonly string lUTEnable = new string(Module1.bil());
        private static unsafe readonly string colorTransformationEnable = new string(Module1.bim());
        private static unsafe readonly string lineInverter = new string(Module1.bin());
        private static unsafe readonly string lineStatus = new string(Module1.bio());
        private static unsafe readonly string userOutputValue = new string(Module1.bip());
        private static unsafe readonly string userSetFeatureEnable = new string(Module1.biq());
        private static unsafe readonly string chunkModeActive = new string(Module1.bir());
        private static unsafe readonly string chunkEnable = new string(Module1.bis());
        private static unsafe readonly string gevDeviceModeIsBigEndian = new string(Module1.bit());
        private static unsafe readonly string gevSupportedOption = new string(Module1.biu());
        private static unsafe readonly string gevCurrentIPConfigurationLLA = new string(Module1.biv());
        private static unsafe readonly string gevCurrentIPConfigurationDHCP = new string(Module1.biw());
        private static unsafe readonly string gevCurrentIPConfigurationPersistentIP = new string(Module1.bix());
        private static unsafe readonly string gevIEEE1588 = new string(Module1.biy());
        private static unsafe readonly string gevGVCPExtendedStatusCodes = new string(Module1.biz());
        private static unsafe readonly string gevGVCPPendingAck = new string(Module1.bja());
        private static unsafe readonly string gevGVCPHeartbeatDisable = new string(Module1.bjb());
        private static unsafe readonly string gevSCCFGUnconditionalStreaming = new string(Module1.bjc());
        private static unsafe readonly string gevSCCFGExtendedChunkData = new string(Module1.bjd());
        private static unsafe readonly string gevSCPSFireTestPacket = new string(Module1.bje());
        private static unsafe readonly string gevSCPSDoNotFragment = new string(Module1.bjf());
        private static unsafe readonly string gevSCPSBigEndian = new string(Module1.bjg());
        private static unsafe readonly string acquisitionStart = new string(Module1.bjh());
        private static unsafe readonly string acquisitionStop = new string(Module1.bji());
        private static unsafe readonly string triggerSoftware = new string(Module1.bjj());
        private static unsafe readonly string deviceReset = new string(Module1.bjk());
        private static unsafe readonly string counterReset = new string(Module1.bjl());
        private static unsafe readonly string userSetLoad = new string(Module1.bjm());
        private static unsafe readonly string userSetSave = new string(Module1.bjn());
        private static unsafe readonly string sequencerSetLoad = new string(Module1.bjo());
        private static unsafe readonly string gevTimestampControlLatch = new string(Module1.bjp());
        private static unsafe readonly string gevTimestampControlReset = new string(Module1.bjq());
        private static unsafe readonly string sensorDigitizationTaps = new string(Module1.bjr());
        private static unsafe readonly string binningHorizontalMode = new string(Module1.bjs());
        private static unsafe readonly string binningVerticalMode = new string(Module1.bjt());
        private static unsafe readonly string pixelFormat = new string(Module1.bju());
        private static unsafe readonly string pixelCoding = new string(Module1.bjv());
        private static unsafe readonly string pixelSize = new string(Module1.bjw());
        private static unsafe readonly string pixelColorFilter = new string(Module1.bjx());
        private static unsafe readonly string testPatternGeneratorSelector = new string(Module1.bjy());
        private static unsafe readonly string testPattern = new string(Module1.bjz());
        private static unsafe readonly string testImageSelector = new string(Module1.bka());
        private static unsafe readonly string acquisitionMode = new string(Module1.bkb());
        private static unsafe readonly string acquisitionStatusSelector = new string(Module1.bkc());
        private static unsafe readonly string triggerSelector = new string(Module1.bkd());
        private static unsafe readonly string triggerMode = new string(Module1.bke());
        private static unsafe readonly string triggerSource = new string(Module1.bkf());
        private static unsafe readonly string triggerActivation = new string(Module1.bkg());
        private static unsafe readonly string exposureMode = new string(Module1.bkh());
        private static unsafe readonly string exposureAuto = new string(Module1.bki());
        private static unsafe readonly string gainSelector = new string(Module1.bkj());
        private static unsafe readonly string gainAuto = new string(Module1.bkk());
        private static unsafe readonly string blackLevelSelector = new string(Module1.bkl());
        private static unsafe readonly string blackLevelAuto = new string(Module1.bkm());
        private static unsafe readonly string balanceRatioSelector = new string(Module1.bkn());
        private static unsafe readonly string balanceWhiteAuto = new string(Module1.bko());
        private static unsafe readonly string deviceType = new string(Module1.bkp());
        private static unsafe readonly string deviceScanType = new string(Module1.bkq());
        private static unsafe readonly string deviceTLType = new string(Module1.bkr());
        private static unsafe readonly string deviceCharacterSet = new string(Module1.bks());
        private static unsafe readonly string deviceRegistersEndianness = new string(Module1.bkt());
        private static unsafe readonly string deviceTemperatureSelector = new string(Module1.bku());
        private static unsafe readonly string lUTSelector = new string(Module1.bkv());
        private static unsafe readonly string colorTransformationSelector = new string(Module1.bkw());
        private static unsafe readonly string colorTransformationValueSelector = new string(Module1.bkx());
        private static unsafe readonly string lineSelector = new string(Module1.bky());
        private static unsafe readonly string lineMode = new string(Module1.bkz());
        private static unsafe readonly string lineSource = new string(Module1.bla());
        private static unsafe readonly string lineFormat = new string(Module1.blb());
        private static unsafe readonly string userOutputSelector = new string(Module1.blc());
        private static unsafe readonly string counterSelector = new string(Module1.bld());
        private static unsafe readonly string counterEventSource = new string(Module1.ble());
        private static unsafe readonly string counterResetSource = new string(Module1.blf());
        private static unsafe readonly string counterResetActivation = new string(Module1.blg());
        private static unsafe readonly string counterTriggerSource = new string(Module1.blh());
        private static unsafe readonly string timerSelector = new string(Module1.bli());
        private static unsafe readonly string timerTriggerSource = new string(Module1.blj());
        private static unsafe readonly string timerTriggerActivation = new string(Module1.blk());
        private static unsafe readonly string eventSelector = new string(Module1.bll());
        private static unsafe readonly string eventNotification = new string(Module1.blm());
        private static unsafe readonly string userSetSelector = new string(Module1.bln());
        private static unsafe readonly string userSetDefault = new string(Module1.blo());
        private static unsafe readonly string userSetDefaultSelector = new string(Module1.blp());
        private static unsafe readonly string userSetFeatureSelector = new string(Module1.blq());
        private static unsafe readonly string fileSelector = new string(Module1.blr());
        private static unsafe readonly string fileOperationSelector = new string(Module1.bls());
        private static unsafe readonly string fileOpenMode = new string(Module1.blt());
        private static unsafe readonly string fileOperationStatus = new string(Module1.blu());
        private static unsafe readonly string chunkSelector = new string(Module1.blv());
        private static unsafe readonly string chunkPixelFormat = new string(Module1.blw());
        private static unsafe readonly string gevDeviceClass = new string(Module1.blx());
        private static unsafe readonly string gevDeviceModeCharacterSet = new string(Module1.bly());
        private static unsafe readonly string gevPhysicalLinkConfiguration = new string(Module1.blz());
        private static unsafe readonly string gevCurrentPhysicalLinkConfiguration = new string(Module1.bma());
        private static unsafe readonly string gevSupportedOptionSelector = new string(Module1.bmb());
        private static unsafe readonly string gevIPConfigurationStatus = new string(Module1.bmc());
        private static unsafe readonly string gevIEEE1588ClockAccuracy = new string(Module1.bmd());
        private static unsafe readonly string gevIEEE1588Status = new string(Module1.bme());
        private static unsafe readonly string gevGVCPExtendedStatusCodesSelector = new string(Module1.bmf());
        private static unsafe readonly string gevCCP = new string(Module1.bmg());
        private static unsafe readonly string gevSCPDirection = new string(Module1.bmh());
        private static unsafe readonly string acquisitionFrameRate = new string(Module1.bmi());
        private static unsafe readonly string triggerDelay = new string(Module1.bmj());
        private static unsafe readonly string exposureTime = new string(Module1.bmk());
        private static unsafe readonly string gain = new string(Module1.bml());
        private static unsafe readonly string blackLevel = new string(Module1.bmm());
        private static unsafe readonly string balanceRatio = new string(Module1.bmn());
        private static unsafe readonly string gamma = new string(Module1.bmo());
        private static unsafe readonly string deviceTemperature = new string(Module1.bmp());
        private static unsafe readonly string colorTransformationValue = new string(Module1.bmq());
        private static unsafe readonly string timerDuration = new string(Module1.bmr());
        private static unsafe readonly string timerDelay = new string(Module1.bms());
        private static unsafe readonly string chunkExposureTime = new string(Module1.bmt());
        private static unsafe readonly string chunkGain = new string(Module1.bmu());
        private static unsafe readonly string sensorWidth = new string(Module1.bmv());
        private static unsafe readonly string sensorHeight = new string(Module1.bmw());
        private static unsafe readonly string widthMax = new string(Module1.bmx());
        private static unsafe readonly string heightMax = new string(Module1.bmy());
        private static unsafe readonly string width = new string(Module1.bmz());
        private static unsafe readonly string height = new string(Module1.bna());
        private static unsafe readonly string offsetX = new string(Module1.bnb());
        private static unsafe readonly string offsetY = new string(Module1.bnc());
        private static unsafe readonly string binningHorizontal = new string(Module1.bnd());
        private static unsafe readonly string binningVertical = new string(Module1.bne());
        private static unsafe readonly string decimationHorizontal = new string(Module1.bnf());
        private static unsafe readonly string decimationVertical = new string(Module1.bng());
        private static unsafe readonly string pixelDynamicRangeMin = new string(Module1.bnh());
        private static unsafe readonly string pixelDynamicRangeMax = new string(Module1.bni());
        private static unsafe readonly string acquisitionFrameCount = new string(Module1.bnj());
        private static unsafe readonly string deviceTLVersionMajor = new string(Module1.bnk());
        private static unsafe readonly string deviceTLVersionMinor = new string(Module1.bnl());
        private static unsafe readonly string deviceMaxThroughput = new string(Module1.bnm());
        private static unsafe readonly string deviceLinkThroughputLimit = new string(Module1.bnn());
        private static unsafe readonly string lUTIndex = new string(Module1.bno());
        private static unsafe readonly string lUTValue = new string(Module1.bnp());
        private static unsafe readonly string lineStatusAll = new string(Module1.bnq());
        private static unsafe readonly string userOutputValueAll = new string(Module1.bnr());
        private static unsafe readonly string userOutputValueAllMask = new string(Module1.bns());
        private static unsafe readonly string counterValue = new string(Module1.bnt());
        private static unsafe readonly string counterDuration = new string(Module1.bnu());
        private static unsafe readonly string actionDeviceKey = new string(Module1.bnv());
        private static unsafe readonly string actionSelector = new string(Module1.bnw());
        private static unsafe readonly string actionGroupMask = new string(Module1.bnx());
        private static unsafe readonly string actionGroupKey = new string(Module1.bny());
        private static unsafe readonly string fileAccessOffset = new string(Module1.bnz());
        private static unsafe readonly string fileAccessLength = new string(Module1.boa());
        private static unsafe readonly string fileOperationResult = new string(Module1.bob());
        private static unsafe readonly string fileSize = new string(Module1.boc());
        private static unsafe readonly string chunkOffsetX = new string(Module1.bod());
        private static unsafe readonly string chunkOffsetY = new string(Module1.boe());
        private static unsafe readonly string chunkWidth = new string(Module1.bof());
        private static unsafe readonly string chunkHeight = new string(Module1.bog());
        private static unsafe readonly string chunkPixelDynamicRangeMin = new string(Module1.boh());
        private static unsafe readonly string chunkPixelDynamicRangeMax = new string(Module1.boi());
        private static unsafe readonly string chunkTimestamp = new string(Module1.boj());
        private static unsafe readonly string chunkLineStatusAll = new string(Module1.bok());
        private static unsafe readonly string tLParamsLocked = new string(Module1.bol());
        private static unsafe readonly string payloadSize = new string(Module1.bom());
        private static unsafe readonly string gevVersionMajor = new string(Module1.bon());
        private static unsafe readonly string gevVersionMinor = new string(Module1.boo());
        private static unsafe readonly string gevActiveLinkCount = new string(Module1.bop());
        private static unsafe readonly string gevInterfaceSelector = new string(Module1.boq());
        private static unsafe readonly string gevLinkSpeed = new string(Module1.bor());
        private static unsafe readonly string gevMACAddress = new string(Module1.bos());
        private static unsafe readonly string gevCurrentIPAddress = new string(Module1.bot());
        private static unsafe readonly string gevCurrentSubnetMask = new string(Module1.bou());
        private static unsafe readonly string gevCurrentDefaultGateway = new string(Module1.bov());
        private static unsafe readonly string gevNumberOfInterfaces = new string(Module1.bow());
        private static unsafe readonly string gevPersistentIPAddress = new string(Module1.box());
        private static unsafe readonly string gevPersistentSubnetMask = new string(Module1.boy());
        private static unsafe readonly string gevPersistentDefaultGateway = new string(Module1.boz());
        private static unsafe readonly string gevMessageChannelCount = new string(Module1.bpa());
        private static unsafe readonly string gevStreamChannelCount = new string(Module1.bpb());
        private static unsafe readonly string gevHeartbeatTimeout = new string(Module1.bpc());
        private static unsafe readonly string gevTimestampTickFrequency = new string(Module1.bpd());
        private static unsafe readonly string gevTimestampValue = new string(Module1.bpe());
        private static unsafe readonly string gevGVCPPendingTimeout = new string(Module1.bpf());
        private static unsafe readonly string gevPrimaryApplicationSocket = new string(Module1.bpg());
        private static unsafe readonly string gevPrimaryApplicationIPAddress = new string(Module1.bph());
        private static unsafe readonly string gevMCPHostPort = new string(Module1.bpi());
        private static unsafe readonly string gevMCDA = new string(Module1.bpj());
        private static unsafe readonly string gevMCTT = new string(Module1.bpk());
        private static unsafe readonly string gevMCRC = new string(Module1.bpl());
        private static unsafe readonly string gevMCSP = new string(Module1.bpm());
        private static unsafe readonly string gevStreamChannelSelector = new string(Module1.bpn());
        private static unsafe readonly string gevSCPInterfaceIndex = new string(Module1.bpo());
        private static unsafe readonly string gevSCPHostPort = new string(Module1.bpp());
        private static unsafe readonly string gevSCPSPacketSize = new string(Module1.bpq());
        private static unsafe readonly string gevSCPD = new string(Module1.bpr());
        private static unsafe readonly string gevSCDA = new string(Module1.bps());
        private static unsafe readonly string gevSCSP = new string(Module1.bpt());
        private static unsafe readonly string lUTValueAll = new string(Module1.bpu());
        private static unsafe readonly string fileAccessBuffer = new string(Module1.bpv());
        private static unsafe readonly string deviceVendorName = new string(Module1.bpw());
        private static unsafe readonly string deviceModelName = new string(Module1.bpx());
        private static unsafe readonly string deviceManufacturerInfo = new string(Module1.bpy());
        private static unsafe readonly string deviceVersion = new string(Module1.bpz());
        private static unsafe readonly string deviceFirmwareVersion = new string(Module1.bqa());
        private static unsafe readonly string deviceSerialNumber = new string(Module1.bqb());
        private static unsafe readonly string deviceID = new string(Module1.bqc());
        private static unsafe readonly string deviceUserID = new string(Module1.bqd());
        private static unsafe readonly string gevFirstURL = new string(Module1.bqe());
        private static unsafe readonly string gevSecondURL = new string(Module1.bqf());
        #endregion
    }
}
