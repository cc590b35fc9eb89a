/*
 * Immutable records describing one window's display state and the window handles grouped into a
 * switch.
 */
using System;
using System.Collections.Generic;

namespace GarneTo.Core;
public readonly record struct DisplayWindow(long Handle, Guid? Owner, string Monitor, bool Minimized, bool Parked);
public sealed record DisplaySwitch(IReadOnlyList<long> Park, IReadOnlyList<long> Bring, IReadOnlyList<long> MoveHere);
