/*
 * Callback contract through which Bluetooth results are reported, split into a BLE group and a
 * classic group. Each group covers connect, disconnect and receive outcomes and has its own
 * scan-finished signal, and the BLE group also reports pairing.
 */
using System;

namespace torvemex
{
    public interface BluetoothDelegate
    {
        void OnScanBleFinish();

        void OnPairingBleSucsses(BtDeviceParam deviceBleParam);

        void OnPairingBleFailure();

        void OnConnectedBle();

        void OnConnectFailureBle();

        void OnDisConnectedBle();

        void OnDisConnectFailureBle();

        void OnRecivedBle(Byte[] buffer);

        void OnRecivedFailureBle();

        void OnScanFinish();

        void OnConnectedClassic();

        void OnConnectFailureClassic();

        void OnDisConnectedClassic();

        void OnDisConnectFailureClassic();

        void OnReciveSuccessClassic(Byte[] buffer);

        void OnRecivedFailureClassic();
    }
}
