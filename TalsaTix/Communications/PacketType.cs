/*
 * Defines the integer codes that name each packet kind. It has three groups: the request/response
 * message codes, the dynamic-refresh codes that get their values implicitly, and the RFID terminal
 * command and PARANCS codes, which have explicit values. The terminal codes reuse numbers from the
 * first two groups, so they are the same enum values as those members. For example,
 * (PacketType)100 equals both ConfigureRequestPacket and PT_KARTYA_CSOPORT_TABLA, and
 * (PacketType)2 equals both StatusRequestPacket and DEVICE_INFORMATION_PACKET. ToString or
 * Enum.GetName returns only one of the names, and a switch cannot have case labels for both
 * members. The underlying type is int, so values above 255, such as PT_ONLINE_REGIT = 100010, are
 * valid.
 */
namespace TalsaTix.Communications
{
    /// <summary>
    /// Requests and responses mostly come in even/odd pairs up to 0x55. Later members have no
    /// explicit value and continue from 0x56, so TablaVerzioFrissitesRequesPacket is 0x56.
    /// Inserting or reordering a member there shifts every later code on the wire.
    /// </summary>
    public enum PacketType : int
    {
        /// <summary>
        /// For the implicit range, the 26 members run from 0x56 to 0x6F.
        /// BeallitasDinamikusFrissitesResponsePacket is 0x56 + 25 = 0x6F. ConfigureRequestPacket is
        /// 0x56 + 14 = 0x64, which is why it shares its value with PT_KARTYA_CSOPORT_TABLA = 100.
        /// In that range requests stay even and responses odd. The pairing breaks only around 0x26
        /// to 0x28, where there are three unpaired codes, and from 0x29 to 0x55 requests are odd. A
        /// new member added without a value takes the previous member's value plus one. After
        /// PT_ONLINE_LEIRAS it would be 100013, and after DEVICE_INFORMATION_PACKET it would be 3,
        /// which duplicates StatusResponsePacket.
        /// </summary>
        IDRequestPacket = 0x00
        , IDResponsePacket = 0x01
        , StatusRequestPacket = 0x02
        , StatusResponsePacket = 0x03
        , ResetRequestPacket = 0x04
        , ResetResponsePacket = 0x05
        , GyariAllapotRequestPacket = 0x06
        , GyariAllapotResponsePacket = 0x07
        , InicializalasRequestPacket = 0x08
        , InicializalasResponsePacket = 0x09
        , ParameterWriteRequestPacket = 0x0A
        , ParameterWriteResponsePacket = 0x0B
        , ParameterReadRequestPacket = 0x0C
        , ParameterReadResponsePacket = 0x0D
        , WriteImageRequestPacket = 0x0E
        , WriteImageResponsePacket = 0x0F
        , DiaryReadFromDateRequestPacket = 0x10
        , DiaryReadFromDateResponsePacket = 0x11
        , DiaryReadFromStartIndexRequestPacket = 0x12
        , DiaryReadFromStartIndexResponsePacket = 0x13
        , ReadDiaryStructureRequestPacket = 0x14
        , ReadDiaryStructureResponsePacket = 0x15
        , WriteDiaryStructureRequestPacket = 0x16
        , WriteDiaryStructureResponsePacket = 0x17
        , WriteCardsRequestPacket = 0x18
        , WriteCardsResponsePacket = 0x19
        , ClearCardsRequestPacket = 0x1A
        , ClearCardsResponsePacket = 0x1B
        , SendCustomDataRequestPacket = 0x1C
        , SendCustomDataResponsePacket = 0x1D
        , WriteImageTextsRequestPacket = 0x1E
        , WriteImageTextsResponsePacket = 0x1F
        , WriteTextRequestPacket = 0x20
        , WriteTextResponsePacket = 0x21
        , VerifyTextRequestPacket = 0x22
        , VerifyTextResponsePacket = 0x23
        , ReadTextRequestPacket = 0x24
        , ReadTextResponsePacket = 0x25
        , AsyncNaploLogPacket = 0x26
        , AsyncCommunicationEndPacket = 0x27
        , SendDataNoWaitRequestPacket = 0x28
        , GetTreeTypesAndQualitiesRequestPacket = 0x29
        , GetTreeTypesAndQualitiesResponsePacket = 0x2A
        , SetTreeTypesAndQualitiesRequestPacket = 0x2B
        , SetTreeTypesAndQualitiesResponsePacket = 0x2C
        , GetMemoryAreaNamesRequestPacket = 0x2D
        , GetMemoryAreaNamesResponsePacket = 0x2E
        , ClearMemoryRequestPacket = 0x2F
        , ClearMemoryResponsePacket = 0x30
        , ReadMemoryRequestPacket = 0x31
        , ReadMemoryResponsePacket = 0x32
        , SensitivitySettingsRequestPacket = 0x33
        , SensitivitySettingsResponsePacket = 0x34
        , LearnSettingsRequestPacket = 0x35
        , LearnSettingsResponsePacket = 0x36
        , SendButtonNumberRequest = 0x37
        , SendButtonNumberResponse = 0x38
        , AutomataTypeReadRequestPacket = 0x39
        , AutomataTypeReadResponsePacket = 0x3A
        , AutomataTypeWriteRequestPacket = 0x3B
        , AutomataTypeWriteResponsePacket = 0x3C
        , DownloadImagesRequestPacket = 0x3D
        , DownloadImagesResponsePacket = 0x3E
        , EndProcess = 0x3F
        , GetProjectNamesRequest = 0x40
        , GetProjectNamesResponse = 0x41
        , GetProjectHistoryRequest = 0x42
        , GetProjectHistoryResponse = 0x43
        , GetHexFilesRequest = 0x44
        , GetHexFilesResponse = 0x45
        , GetOldHexFileRequest = 0x46
        , GetOldHexFileResponse = 0x47
        , GetOldLabelRequest = 0x48
        , GetOldLabelResponse = 0x49
        , GetFuseRequest = 0x4A
        , GetFuseResponse = 0x4B
        , LoginRequest = 0x4C
        , LoginResponse = 0x4D
        , SendSMSRequestPacket = 0x4E
        , SendSMSResponsePacket = 0x4F
        , SendDeviceInformationRequestPacket = 0x50
        , SendDeviceInformationResponsePacket = 0x51
        , FirmwareVersionRequestPacket = 0x52
        , FirmwareVersionResponsePacket = 0x53
        , NewDeviceRequestPacket = 0x54
        , NewDeviceResponsePacket = 0x55

        // Dinamikus információ frissítések
        , TablaVerzioFrissitesRequesPacket
        , TablaVerzioFrissitesResponsePacket
        , BeallitasFrissitesRequesPacket
        , BeallitasFrissitesResponsePacket
        , BeallitasPCFrissitesRequesPacket
        , BeallitasPCFrissitesResponsePacket
        , EszkozFrissitesRequesPacket
        , EszkozFrissitesResponsePacket
        , ParancsFrissitesRequesPacket
        , ParancsFrissitesResponsePacket
        , StrukturaFrissitesRequesPacket
        , StrukturaFrissitesResponsePacket
        , DeviceListRefreshRequestPacket
        , DeviceListRefreshResponsePacket
        , ConfigureRequestPacket
        , ConfigureResponsePacket
        , GetConfigureRequestPacket
        , GetConfigureResponsePacket
        , SetUvegekRequestPacket
        , SetUVegekResponsePacket
        , GetUvegekRequestPacket
        , GetUvegekResponsePacket
        , ServerRequest
        , ServerResponse
        , BeallitasDinamikusFrissitesRequesPacket
        , BeallitasDinamikusFrissitesResponsePacket

        // RFIDTerminal: device command bytes (Command) and PARANCS codes the terminal is driven with
        , PT_FLASH_CLEAR = 6
        , PT_FLASH_WRITE = 10
        , PT_BootLoader = 12
        , PT_STATUS_EX = 16
        , PT_ID_EX = 22
        , PT_RESET = 32
        , PT_PARAMETEREI_SETVERSION = 64
        , PT_PARAMETEREI_SETALL = 68
        , PT_PARAMETEREI_GETALL = 70
        , PT_ORA = 72
        , PT_PARAMETEREI_ASYNCROST_VALASZ = 90
        , PT_KARTYA_TABLA = 98
        , PT_KARTYA_CSOPORT_TABLA = 100
        , PT_INDEX_TABLA = 102
        , PT_PING = 240
        , PT_ONLINE_REGIT = 100010
        , PT_ONLINE_LEIRAS = 100012
        // the display packet that carries the device information
        , DEVICE_INFORMATION_PACKET = 2
    }
}
