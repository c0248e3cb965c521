/*
 * Typed fixture identifier wrapping a Guid; New creates a fresh random one.
 */
using System;

namespace ZenriZo.Domain.Model;

public readonly record struct FixtureId(Guid Value)
{
    public static FixtureId New()
    {
        return new FixtureId(Guid.NewGuid());
    }
}
