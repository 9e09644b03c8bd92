namespace EvdeVik;

/// <summary>
///  Delegate for Add Layer events.
/// </summary>
public delegate void AddLayerHandler(object sender, LayerArgs args);

/// <summary>
///  Delegate for Move Up Layer events.
/// </summary>
public delegate void MoveUpLayerHandler(object sender, LayerArgs args);

/// <summary>
///  Delegate for Move Down Layer events.
/// </summary>
public delegate void MoveDownLayerHandler(object sender, LayerArgs args);

/// <summary>
///  Delegate for Remove Layer events.
/// </summary>
public delegate void RemoveLayerHandler(object sender, LayerArgs args);

/// <summary>
///  Delegate for select tab item events.
/// </summary>
public delegate void SelectTabItemHandler(object sender, SelectTabItemArgs args);
