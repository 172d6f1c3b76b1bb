/*
 * Guide contract that input code queries about loading and shot blocking, and notifies of touches.
 */
namespace com.veldefen.input
{
    public interface IGuide
    {
        bool ShouldLoadGuide();
        void CompletePressDown();
        bool IsShotBlocked();
        void CancelTouch();
    }
}
