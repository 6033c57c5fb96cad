package com.torvemex;

import android.hardware.usb.UsbDevice;

/** One attached USB device, as USBMgr.getDeviceDataList lists it. */
public class UsbDeviceData {

    public final String deviceName;
    public final int vendorId;
    public final int productId;

    public UsbDeviceData(UsbDevice device) {
        deviceName = device.getDeviceName();
        vendorId = device.getVendorId();
        productId = device.getProductId();
    }
}
