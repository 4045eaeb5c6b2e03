/*
 * Holds a device's last read state, its IMEI and vehicle fields, with an error code that starts as
 * ErrorCodes.TerminalNotConnected.
 */
namespace ZalveNix
{
    public class lastStateProcess
    {
        public string imeiCode;

        public string errorCode = ErrorCodes.TerminalNotConnected;

        public string VehicleType;

        public string VehicleBrand;

        public string Model;

        public string vehicleColor;

        public string TypeOfEnergy;
    }
}
