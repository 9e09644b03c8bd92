/*
 * Declares the event handler delegates for the color list controls: add events pass plain
 * EventArgs, while remove and device-spot events pass their own argument types.
 */
namespace EvdeVik.Controls;

using System;

public delegate void RGBInOutColorAddEventHandler(object sender, EventArgs e);
/// <summary>
/// The RGB remove arguments carry the display that raised the event, so a handler knows which entry
/// to drop.
/// </summary>
public delegate void RGBInOutColorRemoveEventHandler(object sender, RGBInOutColorRemoveEventArgs e);
public delegate void CMYKInOutColorAddEventHandler(object sender, EventArgs e);
public delegate void CMYKInOutColorRemoveEventHandler(object sender, CMYKInOutColorRemoveEventArgs e);
public delegate void InOutColorAddEventHandler(object sender, EventArgs e);
public delegate void InOutColorRemoveEventHandler(object sender, InOutColorRemoveEventArgs e);
public delegate void InColorAddEventHandler(object sender, EventArgs e);
public delegate void InColorRemoveEventHandler(object sender, InColorRemoveEventArgs e);
public delegate void MakeDeviceSpotEventHandler(object sender, MakeDeviceSpotEventArgs e);
