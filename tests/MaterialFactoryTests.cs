using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MaterialFactoryTests
{
    [Fact]
    public void GetCachesOneNamedMaterialPerShaderAndDisposeDestroysIt()
    {
        Host.Reset();
        Host.AddShader("Hidden/Post FX/Bloom");
        var factory = new MaterialFactory();
        var material = factory.Get("Hidden/Post FX/Bloom");
        Assert.Same(material, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", material.name);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Missing"));
        factory.Dispose();
        Host.Frame();
        Assert.True(material == null);
    }
}
