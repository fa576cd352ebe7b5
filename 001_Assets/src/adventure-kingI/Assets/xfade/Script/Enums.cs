/*
 * Declares the option sets of the Xft namespace as enumerations, plus one small struct holding a
 * rectangle as four unsigned 16-bit values.
 */
namespace Xft
{
 
    /// <summary>
    /// Names nine anchor positions on a rectangle: its center, its four corners and the midpoints
    /// of its four edges; CENTER is value 0, so an unset field of this type reads as CENTER.
    /// </summary>
    public enum ORIPOINT
    {
   		CENTER,
      LEFT_UP,
      LEFT_BOTTOM,
      RIGHT_BOTTOM,
      RIGHT_UP,
      BOTTOM_CENTER,
      TOP_CENTER,
      LEFT_CENTER,
      RIGHT_CENTER,
    }

    /// <summary>
    /// 特效事件类型
    /// </summary>
    public enum XftEventType
    {
        Sound,
        CameraShake,
        Light,
        RadialBlur,
        Glow,
    }

    /// <summary>
    /// 粒子效果类型
    /// </summary>
    public enum AFFECTORTYPE
    {
        RotateAffector,     //旋转粒子
        UVAffector,         //UV动画
        UVRotAffector,      //UV旋转动画
        ScaleAffector,      //大小渐变
        ColorAffector,      //颜色渐变
        GravityAffector,    //重力
        BombAffector,       //爆炸
        AirFieldAffector,   //喷射场
        JetAffector,        //射流
        VortexAffector,     //涡流吸引力
        TurbulenceAffector, //风力
        DragAffector,       //阻力
    }

    public enum DIRECTION_TYPE
    {
        Planar, //平行方向
        Cone, //锥形
        Sphere, //随机方向
        Cylindrical, //柱状
    }

    public enum STYPE
    {
        BILLBOARD,   //指向摄像机
        BILLBOARD_SELF, // 平行摄像机
        XZ,  //Y方向放置
    }



    public enum MAGTYPE
    {
        Fixed,
        Curve
    }



    /// <summary>
    /// None comes first, so it is value 0 and the default of an unassigned field.
    /// </summary>
    public enum BOMBDECAYTYPE
    {
        None,
        Linear,
        Exponential,
    }


    public enum BOMBTYPE
    {
        Planar,
        Spherical,
        Cylindrical,
    }

    /// <summary>
    /// Offers only the planar and spherical shapes, the cylindrical member of BOMBTYPE having no
    /// counterpart here.
    /// </summary>
    public enum GAFTTYPE
    {
        Planar,
        Spherical,       
    }

    /// <summary>
    /// 颜色渐变的类型
    /// </summary>
    public enum COLOR_GRADUAL_TYPE
    {
        CLAMP,
        LOOP,  
        REVERSE, 
    }

    /// <summary>
    /// 运动轨迹类型
    /// </summary>
    public enum RSTYPE
    {
        NONE,  //静止
        SIMPLE, //线性
        CURVE,  //曲线  
    }

    /// <summary>
    /// Track方式
    /// </summary>
    public enum EEmitWay
    {
        ByRate,  //通过频率
        ByDistance,
        ByCurve,  
    }

    /// <summary>
    /// Each field holds 0 to 65535, so a rectangle can have no negative origin or size;
    /// default(EanFrame) is all zeros.
    /// </summary>
    public struct EanFrame
    {
        public ushort X;
        public ushort Y;
        public ushort Width;
        public ushort Height;
    }

    /// <summary>
    /// The explicit int base is the C# default anyway; values run from 0 (POINT) to 5 (Mesh).
    /// </summary>
    public enum EMITTYPE : int
    {
        POINT,
        BOX,
        SPHERE,
        CIRCLE,
        LINE,
        Mesh,
    }

    public enum COLLITION_TYPE
    {
        Sphere,
        CollisionLayer,
    }
}
