/*
 * Checks the wheel scene. Arrow keys drive the wheel material's _MotionAmount, which is clamped to
 * ±0.25. Program.Materials hands out one cached material per shader until it is disposed, after
 * which that material is destroyed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Each test plays the wheel scene of the example from a fresh engine.</summary>
public class WheelTests
{
    readonly StringWriter printed = new StringWriter();

    public WheelTests()
    {
        Console.SetOut(printed);
        Program.Start("Wheel", null);
    }

    /// <summary>
    /// Reads _MotionAmount from the wheel material's floats.
    /// </summary>
    static float MotionAmount => Host.Objects.First(g => g.name == "Wheel").GetComponent<MeshRenderer>().material.floats["_MotionAmount"];

    [Fact]
    public void ArrowsSpinTheWheelAndSetAClampedMotionAmount()
    {
        // Ten frames of UpArrow give 0.2; ten more are clamped at 0.25, and fifty frames of
        // DownArrow clamp at -0.25.
        Program.Run("key UpArrow 10");
        Assert.Equal(.2f, MotionAmount, 3);
        Program.Run("key UpArrow 10");
        Assert.Equal(.25f, MotionAmount);
        Program.Run("key DownArrow 50");
        Assert.Equal(-.25f, MotionAmount);
    }

    [Fact]
    public void MaterialFactoryCachesOneNamedMaterialPerShaderUntilDisposed()
    {
        var material = Host.Objects.First(g => g.name == "Wheel").GetComponent<MeshRenderer>().material;
        Assert.Same(material, Program.Materials.Get(Program.WheelShader));
        // Prints the cached material's name for a known shader and a not-found line for an unknown
        // one.
        Program.Run("material Hidden/Example/Wheel Motion");
        Program.Run("material Hidden/Missing");
        Assert.Equal("material: PostFX - Wheel Motion\nShader not found (Hidden/Missing)\n", printed.ToString());
        Program.Materials.Dispose();
        // One frame after Dispose, the cached material compares equal to null.
        Program.Run("frames 1");
        Assert.True(material == null);
    }
}
