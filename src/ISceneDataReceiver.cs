/*
 * Contract for objects that are handed a SceneData value through one callback.
 */
namespace BeastBreaker {
    public interface ISceneDataReceiver {
        void OnReceivedData( SceneData data);
    }
}
