/*
 * Checks AssetReferenceComponent against prefabs registered with Addressables under a key. Loading
 * gives the prefab's own component, instantiating gives copies, and a release destroys only that
 * one instance. A prefab that lacks the component still loads, with a null result.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Xunit;

namespace BeastBreaker.Tests;

public class AssetReferenceTests
{
    class Marker : MonoBehaviour { }

    [Fact]
    public void LoadsAndInstantiatesThePrefabsComponent()
    {
        var prefab = new GameObject("Prefab");
        var marker = prefab.AddComponent<Marker>();
        Addressables.RegisterAsset("marker-guid", prefab);
        var reference = new AssetReferenceComponent<Marker>("marker-guid");
        var parent = new GameObject("Parent").transform;
        parent.position = new Vector3(10, 0);

        Assert.Same(marker, reference.LoadAssetAsync().Result);
        // Position and rotation are world values: the parent at x 10 does not shift (1, 2, 3).
        var placed = reference.InstantiateAsync(new Vector3(1, 2, 3), Quaternion.Euler(0, 0, 90), parent);
        var instance = placed.Result;
        // Without a position the copy sits at the parent, so its world x is 10.
        var underParent = reference.InstantiateAsync(parent).Result;

        Assert.Equal(AsyncOperationStatus.Succeeded, placed.Status);
        Assert.NotSame(marker, instance);
        Assert.Same(parent, instance.transform.parent);
        var position = instance.transform.position;
        Assert.Equal((1f, 2f, 3f, 90f), (position.x, position.y, position.z, instance.transform.eulerAngles.z));
        Assert.Equal(10f, underParent.transform.position.x);
        reference.ReleaseInstance(placed);
        // The released instance compares equal to null only after a frame is stepped; the other
        // instance stays.
        Engine.Step(0.25f);
        Assert.True(instance == null);
        Assert.False(placed.IsValid());
        Assert.False(underParent == null);
    }

    [Fact]
    public void APrefabWithoutTheComponentGivesNullAndOnlyAGameObjectWithItValidates()
    {
        var plain = new GameObject("Plain");
        Addressables.RegisterAsset("plain-guid", plain);
        var reference = new AssetReferenceComponent<Marker>("plain-guid");
        var withMarker = new GameObject("WithMarker");
        withMarker.AddComponent<Marker>();

        var load = reference.LoadAssetAsync();

        Assert.Equal(AsyncOperationStatus.Succeeded, load.Status);
        Assert.Null(load.Result);
        // Only a GameObject carrying Marker validates; the component itself and a path string do
        // not.
        Assert.True(reference.ValidateAsset(withMarker));
        Assert.False(reference.ValidateAsset(plain));
        Assert.False(reference.ValidateAsset(withMarker.GetComponent<Marker>()));
        Assert.False(reference.ValidateAsset("Assets/WithMarker.prefab"));
    }
}
