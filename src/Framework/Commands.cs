using DG.Tweening;
using UnityEngine;

// "StartGame" (int level): the gift page shows the level's targets (at most the last level there is); its Play starts the level
public class StartGameCommand : ICommand
{
    public void Execute(IMessage message)
    {
        int level = System.Math.Min((int)message.Body, InitScript.GetMaxLevel());
        InitScript.SetFirstPlay();
        PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.GiftPage>();
        AppFacade.Instance.SendMessageCommand(TinyMessageType.READY_START_GAME, level);
    }
}

// "CAMERA_SHAKE": a short shake of the main camera
public class CameraShakeCommand : ICommand
{
    private const float STRENGTH = 0.1f;
    private const float STEP_TIME = 0.04f;

    private bool shaking = false;

    public void Execute(IMessage message)
    {
        if (shaking)
        {
            return;
        }
        shaking = true;
        Transform trans = Camera.main.transform;
        Vector3 origin = trans.position;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(trans.DOMove(origin + new Vector3(STRENGTH, STRENGTH, 0), STEP_TIME));
        sequence.Append(trans.DOMove(origin + new Vector3(-STRENGTH, -STRENGTH * 0.5f, 0), STEP_TIME));
        sequence.Append(trans.DOMove(origin + new Vector3(STRENGTH * 0.5f, -STRENGTH, 0), STEP_TIME));
        sequence.Append(trans.DOMove(origin + new Vector3(-STRENGTH * 0.5f, STRENGTH * 0.5f, 0), STEP_TIME));
        sequence.Append(trans.DOMove(origin, STEP_TIME));
        sequence.AppendCallback(() =>
        {
            shaking = false;
        });
    }
}
