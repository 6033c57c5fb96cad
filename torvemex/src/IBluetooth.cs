/*
 * Platform abstraction for Bluetooth with a BLE set (init, scan, connect, read, write) and a
 * classic set that takes a UUID string at init and at connect.
 */
using System;
using System.Collections.Generic;

namespace torvemex
{
    public interface IBluetooth
    {
        void initBLE();

        void scanStartBLE();

        void scanStopBLE();

        bool connectBLE(BtDeviceParam device);

        void disconnectBLE();

        bool IsConnectedBLE(BtDeviceParam device);

        void writeValueBLE(Byte[] data);

        Byte[] readValueBLE();

        BtDeviceParam nearDevice(String deviceNama);

        bool initClassic(String strUUID);

        int scanStartClassic();

        void scanStopClassic();

        bool connectClassic(BtDeviceParam deviceParam, String strUUID);

        bool disconnectClassic();

        int writeValueClassic(Byte[] buffer, int size);

        /// <summary>
        /// There are two read forms: this one fills a caller buffer up to size and returns an int,
        /// and the next returns a new array.
        /// </summary>
        int readValueClassic(Byte[] buffer, int size);

        Byte[] readValueClassic();

        bool isPowerOnClassic();

        List<String> findDevicesName(String strDeviceName);

        /// <summary>
        /// The device argument defaults to null, so callers may omit it.
        /// </summary>
        bool isConnetedClassic( BtDeviceParam deviceParam = null );

        List<String> getDeviceByAddress();
    }
}
