using System;

/// <summary>
/// A real-money product that is not an amount of currency (double credits, no ads); its label is
/// never replaced by a number.
/// </summary>
[Serializable]
public class SingleItem : Item
{
}
