/*
 * Checks scene switching and the objects that pass data across it. SceneTransitioner hands
 * SceneData to receivers in the new scene, GlobalGameData is kept through a scene load, and
 * WorldCamera places itself and projects screen points onto the world plane.
 */
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace BeastBreaker.Tests;

public class SceneTests
{
    class Receiver : MonoBehaviour, ISceneDataReceiver
    {
        public SceneData received;
        public void OnReceivedData(SceneData data) => received = data;
    }

    [Fact]
    public void TransitionLoadsTheSceneAndHandsOneSceneDataToEveryReceiver()
    {
        Receiver active = null, inactive = null;
        // The registered builder creates one receiver on an active object and one under an
        // inactive parent, so delivery must also reach inactive objects.
        SceneManager.RegisterScene("Battle", () =>
        {
            active = new GameObject("Active").AddComponent<Receiver>();
            var hidden = new GameObject("Hidden");
            hidden.SetActive(false);
            inactive = new GameObject("Child").AddComponent<Receiver>();
            inactive.transform.SetParent(hidden.transform);
        });
        var old = new GameObject("Old");
        var transitioner = SceneTransitioner.I;

        transitioner.TransitionToScene(SceneTransitioner.SceneID.Battle, 5, new SceneData("text", new SceneData(2.5f)));
        Host.StepUntil(() => active?.received != null);

        Assert.Equal("Battle", SceneManager.GetActiveScene().name);
        Assert.Same(active.received, inactive.received);
        // The int given to TransitionToScene, and the string and float in the nested SceneData,
        // are all found by type on the one data object; asking for SceneData itself gives null.
        Assert.Equal((5, "text", 2.5f), (active.received.GetData<int>(), active.received.GetData<string>(), active.received.GetData<float>()));
        Assert.Null(active.received.GetData<SceneData>());
        // Unity's overloaded == reports the object from the previous scene as destroyed.
        Assert.True(old == null);
        Assert.Same(transitioner, SceneTransitioner.I);
    }

    [Fact]
    public void GlobalGameDataIsKeptAcrossSceneLoadsUntilDestroyed()
    {
        var data = GlobalGameData.I;
        data.NewGame();
        var expedition = new ExpeditionData();
        data.selectedExpedition = expedition;
        SceneManager.RegisterScene("HomeBase", () => { });

        SceneManager.LoadSceneAsync("HomeBase", LoadSceneMode.Single);
        Engine.Step(0.25f);

        Assert.Same(data, GlobalGameData.I);
        Assert.Equal(6, data.avatarData.renownLevel);
        Assert.Same(expedition, data.selectedExpedition);
        UnityEngine.Object.Destroy(data.gameObject);
        Engine.Step(0.25f);
        // Once the kept object is destroyed, a different object is returned, and it has no avatar
        // data.
        Assert.NotSame(data, GlobalGameData.I);
        Assert.Null(GlobalGameData.I.avatarData);
    }

    [Fact]
    public void WorldCameraMovesInXYAndMapsScreenPointsOntoThePlane()
    {
        var go = new GameObject("Camera");
        var world = go.AddComponent<WorldCamera>();
        world.camera = go.AddComponent<Camera>();
        go.transform.position = new Vector3(0, 0, -10);

        world.position = new Vector2(3, 4);
        var centre = world.GetWorldPos(new Vector2(Screen.width / 2f, Screen.height / 2f));
        var top = world.GetWorldPos(new Vector2(Screen.width / 2f, Screen.height));

        Assert.Equal((3f, 4f, -10f), (go.transform.position.x, go.transform.position.y, go.transform.position.z));
        Assert.Equal(10f, world.cameraDist);
        Assert.Equal((3f, 4f, 0f), (centre.x, centre.y, centre.z));
        // With the camera 10 units from the plane, the top screen edge maps to 10·tan(30°) above
        // the centre, which matches a 60-degree vertical field of view.
        Assert.Equal(4 + 10 * (float)System.Math.Tan(System.Math.PI / 6), top.y, 3);
    }
}
