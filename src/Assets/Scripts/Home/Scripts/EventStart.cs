/*
 * Empty marker classes used as event messages for the home screen; only EventDZAndMark carries
 * data, the number of the clicked button.
 */
using UnityEngine;
using UnityEngine.UI;
public class EventStartRecordAnim { }//开始录播动画
public class EventShowExercise { }//显示随堂练习按钮
public class EventHideExercise { }//隐藏随堂练习按钮
public class EventRefleshDZAndMark { }//刷新打赞和标记按钮的显示
public class EventClearDZAndMark { }//清空打赞和标记按钮的显示
public class EventHidePageIndex { }//隐藏当前第几页，
public class EventDZAndMark { public int no; }//某个打赞和标记按钮被点击了
public class EventUnSelectDZAndMark { }//取消所有打赞和标记按钮的选中状态
