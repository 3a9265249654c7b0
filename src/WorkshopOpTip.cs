/*
 * Tags a workshop control hint with the operation it describes and the input mode it belongs to;
 * both are set in the inspector. Each OpDefine member is a distinct single bit, from 1 << 0
 * through 1 << 19, so values can be OR-ed into a mask that covers several hints. The GP_ members
 * are gamepad actions and the KB_ members are keyboard-and-mouse actions. Only Define is exposed,
 * through GetOp, so code outside can match a hint against the operations currently available.
 */
using UnityEngine;

namespace Dradavio
{
    public class WorkshopOpTip : UIContent
    {
        public enum OpMode
        {
            [InspectorName("键鼠")]
            Keyboard,
            [InspectorName("手柄")]
            Gamepad,
        }

        public enum OpDefine
        {
            [InspectorName("手柄切换大脑")]
            GP_SwitchBrain = 1 << 0,
            [InspectorName("手柄A确认")]
            GP_Confirm = 1 << 1,
            [InspectorName("手柄A放入背包")]
            GP_IntoInventory = 1 << 2,
            [InspectorName("手柄A拆分")]
            GP_Splite = 1 << 3,
            [InspectorName("手柄Y替换")]
            GP_Replace = 1 << 4,
            [InspectorName("手柄Y安装")]
            GP_Connect = 1 << 5,
            [InspectorName("手柄X回收")]
            GP_Recycle = 1 << 6,
            [InspectorName("手柄长按提示")]
            GP_LongpressTip = 1 << 7,
            [InspectorName("手柄Menu查看(组件)")]
            GP_ShowComponentDetail = 1 << 8,
            [InspectorName("手柄View打开详情")]
            GP_ShowDetail = 1 << 9,
            [InspectorName("手柄View关闭详情")]
            GP_HideDetail = 1 << 10,
            [InspectorName("手柄R缩放")]
            GP_Scale = 1 << 11,
            [InspectorName("手柄B返回")]
            GP_Return = 1 << 12,
            [InspectorName("手柄RB,LB零件 组件 面板")]
            GP_AreaSwitch = 1 << 13,
            [InspectorName("键鼠整组操作")]
            KB_GroupOp = 1 << 14,
            [InspectorName("键鼠回收")]
            KB_Recycle = 1 << 15,
            [InspectorName("键鼠打开详情")]
            KB_ShowDetail = 1 << 16,
            [InspectorName("键鼠关闭详情")]
            KB_HideDetail = 1 << 17,
            [InspectorName("键鼠返回")]
            KB_Return = 1 << 18,
            [InspectorName("手柄替换模式中")]
            GP_ReplaceTip = 1 << 19,
        }


        /// <summary>
        /// Which operation this hint stands for; read through GetOp.
        /// </summary>
        [SerializeField]
        private OpDefine Define;

        [SerializeField]
        private OpMode Mode;

        public OpDefine GetOp { get => Define; }
    }
}
