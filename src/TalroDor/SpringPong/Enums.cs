/*
 * Names the two dot colours, the two dot positions and three touch directions.
 */
namespace TalroDor.SpringPong
{
    public enum DotColor { Pink, Blue }

    public enum DotPos { Up, Down }

    public enum TouchDirection { left, right, none }
}
