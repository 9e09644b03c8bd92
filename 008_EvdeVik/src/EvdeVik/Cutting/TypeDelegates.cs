namespace EvdeVik.Cutting;

using System;

/// <summary>
/// Represents the method that will handle sort index change events.
/// </summary>
public delegate void ChangeSortIndexEventHandler(object sender, EventArgs e);
