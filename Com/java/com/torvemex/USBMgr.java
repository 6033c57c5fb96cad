package com.torvemex;

import android.content.Context;
import android.hardware.usb.UsbConstants;
import android.hardware.usb.UsbDevice;
import android.hardware.usb.UsbDeviceConnection;
import android.hardware.usb.UsbEndpoint;
import android.hardware.usb.UsbInterface;
import android.hardware.usb.UsbManager;

import java.util.ArrayList;

/**
 * The Torvemex camera on the phone's USB host port: it finds the device by its vendor id, opens it
 * and claims one interface, whose bulk IN and OUT endpoints carry the text commands and replies.
 */
public class USBMgr {

    public UsbDeviceConnection mConn;
    public UsbEndpoint mEpIN;
    public UsbEndpoint mEpOUT;

    private final UsbManager mManager;
    private UsbDevice mDevice;
    private UsbInterface mInterface;

    public USBMgr(Context context) {
        mManager = (UsbManager) context.getSystemService(Context.USB_SERVICE);
    }

    /** The devices attached now. */
    public ArrayList<UsbDeviceData> getDeviceDataList() {
        ArrayList<UsbDeviceData> list = new ArrayList<UsbDeviceData>();
        for (UsbDevice device : mManager.getDeviceList().values()) {
            list.add(new UsbDeviceData(device));
        }
        return list;
    }

    /** Selects the first attached device with this vendor id; null when there is none. */
    public UsbDevice selectDevice(int vendorId) {
        mDevice = null;
        for (UsbDevice device : mManager.getDeviceList().values()) {
            if (device.getVendorId() == vendorId) {
                mDevice = device;
                break;
            }
        }
        return mDevice;
    }

    /**
     * Opens the selected device and claims its interface of this index, taking its bulk endpoints.
     * mConn stays null when no device is selected, access is not granted, or the device cannot be opened.
     */
    public UsbDeviceConnection connectDevice(int index) {
        closeConnection();
        if (mDevice == null || !mManager.hasPermission(mDevice) || index >= mDevice.getInterfaceCount()) {
            return null;
        }
        mInterface = mDevice.getInterface(index);
        mEpIN = null;
        mEpOUT = null;
        for (int i = 0; i < mInterface.getEndpointCount(); i++) {
            UsbEndpoint ep = mInterface.getEndpoint(i);
            if (ep.getType() != UsbConstants.USB_ENDPOINT_XFER_BULK) continue;
            if (ep.getDirection() == UsbConstants.USB_DIR_IN) mEpIN = ep;
            else mEpOUT = ep;
        }
        UsbDeviceConnection conn = mManager.openDevice(mDevice);
        if (conn != null && !conn.claimInterface(mInterface, true)) {
            conn.close();
            conn = null;
        }
        mConn = conn;
        return mConn;
    }

    public UsbEndpoint GetEIn() {
        return mEpIN;
    }

    public UsbEndpoint GetEOut() {
        return mEpOUT;
    }

    /** Releases the interface and closes the connection, if one is open. */
    public void closeConnection() {
        if (mConn != null) {
            if (mInterface != null) mConn.releaseInterface(mInterface);
            mConn.close();
            mConn = null;
        }
    }
}
