/*
 * Status codes kept as twenty-digit strings, each error differing from OK only in its last digit;
 * as static fields, not constants, they can be reassigned.
 */
namespace ZalveNix
{
    public static class ErrorCodes
    {
        public static string OK = "00000000000000000000";
        public static string VinWriteError = "00000000000000000001";
        public static string VehicleTypeWriteError = "00000000000000000002";
        public static string VehicleEnergyWriteError = "00000000000000000003";
        public static string TerminalNotConnected = "00000000000000000004";
        public static string ParametersNotWrited = "00000000000000000005";
    }
}
