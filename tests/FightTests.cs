using System;
using System.IO;
using Host;
using IdleDefense;
using ralderix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FightTests
    {
        // The battle of a new player, in this process, as the host builds it.
        static GameManager startBattle()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "idle-fight-" + Guid.NewGuid());
            EngineLoop.RegisterScene("GamePrototype", Scenes.BuildGame);
            Scenes.BuildBoot();
            StringWriter output = new StringWriter();
            Program.Play(new StringReader("wait 5\nclick mBtnClose\nwait 12\nshow\n"), output);
            Assert.True(GameManager.instance != null, output.ToString());
            return GameManager.instance;
        }

        [Fact]
        public void ABulletFliesItsArcToItsTargetAndReleasesItsDamageThere()
        {
            GameManager game = startBattle();
            GameCharacterController hero = game.poolsManager.getAliveTroops()[0];
            TowerController tower = hero.getOpponentTower();
            Assert.True(tower.canBeTarget());
            Pool<ProjectileBulletController> pool = game.poolsManager.createProjectileBulletPool(
                EngineLoop.NewPrefab("bullet").AddComponent<ProjectileBulletController>(), game.poolsManager.battleView);

            GameCharacterController hit = null;
            Vector3 hitAt = Vector3.zero;
            int frames = 0;
            Vector3 from = hero.transform.position + new Vector3(0, 1, 0);
            Vector3 aim = tower.transform.position + new Vector3(0, 2, 0);
            NetBigInteger hp = tower.getHealthController().getHp();
            ProjectileBulletAttackController.fireBullet(pool.obtain().setOnHitListener((pBullet, pTarget) =>
                {
                    hit = pTarget;
                    hitAt = pBullet.transform.position;
                }), hero, from, aim, Vector2.zero, tower.transform.position.y, tower, false, NetBigInteger.create(7), false, false);
            while (hit == null && frames < 300)
            {
                EngineLoop.RunFrame(Program.Step);
                frames++;
            }

            Assert.Same(tower, hit);
            Assert.True(frames > 10, "the bullet hit after " + frames + " frames");
            Assert.True(tower.getCollisionRect().Contains(hitAt) && Vector3.Distance(from, hitAt) > 10f, "it hit at " + hitAt);
            Assert.Equal(hp.Subtract(NetBigInteger.create(7)).ToString(), tower.getHealthController().getHp().ToString());
            Assert.Empty(pool.getAlives());
        }
    }
}
