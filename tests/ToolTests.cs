/*
 * Checks the shared engine tools on bare objects, stepping the host directly instead of loading a
 * level: the three-layer state machine, the particle pool, the material UV scroller, the scale
 * tester and the scene-tree helpers. Logs and captured console output record the order in which
 * callbacks run.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ToolTests : GameTest
{
	[Fact]
	public void StateMachineExitsThenEntersOnEachOfItsThreeLayers()
	{
		StateMachineBehaviour pMachine = new GameObject("Machine").AddComponent<StateMachineBehaviour>();
		string sLog = "";
		// Each State logs its update, enter and exit under its name; enter writes old only when it
		// receives a non-null previous state.
		Func<string, State> Make = n => new State(() => sLog += n + ".update ", s => sLog += n + ".enter(" + (s == null ? "" : "old") + ") ", s => sLog += n + ".exit ");
		pMachine.SetNextState(Make("A"));
		pMachine.SetNextPostState(Make("P"));
		pMachine.SetNextPhysicState(Make("F"));
		Host.Step(0.1f);
		// On the first step the physics layer runs first, then the main layer, then the post
		// layer, and every enter receives null.
		Assert.Equal("F.enter() F.update A.enter() A.update P.enter() P.update ", sLog);

		sLog = "";
		pMachine.SetNextState(Make("B"));
		pMachine.SetNextPostState(Make("Q"));
		pMachine.SetNextPhysicState(Make("G"));
		Host.Step(0.1f);
		// On each layer the current state exits before the new one enters, receiving the old
		// state.
		Assert.Equal("F.exit G.enter(old) G.update A.exit B.enter(old) B.update P.exit Q.enter(old) Q.update ", sLog);
	}

	[Fact]
	public void ParticlePoolReusesItsInstancesInTurnAndResetFreesThem()
	{
		GameObject pSource = new GameObject("FX");
		pSource.AddComponent<ParticleEmitter>();
		pSource.AddComponent<Animation>();
		pSource.active = false;
		// Two-instance pool built from an inactive source; Init must leave no emitter findable
		// until a Spawn.
		ParticlePool pPool = new ParticlePool { m_Source = pSource, m_Size = 2 };
		pPool.Init();
		Assert.Empty(GameObject.FindObjectsOfType(typeof(ParticleEmitter)));

		pPool.Spawn(new Vector3(1, 0, 0), "Burst");
		GameObject pFirst = ((ParticleEmitter)Assert.Single(GameObject.FindObjectsOfType(typeof(ParticleEmitter)))).gameObject;
		Assert.True(pFirst.animation.IsPlaying("Burst"));
		pPool.Spawn(new Vector3(2, 0, 0), "Burst");
		Assert.Equal(2, GameObject.FindObjectsOfType(typeof(ParticleEmitter)).Length);
		// The first instance is moved under another parent; the third spawn still reuses it in
		// turn, at (3, 0, 0).
		pFirst.transform.parent = new GameObject("Holder").transform;
		pPool.Spawn(new Vector3(3, 0, 0), "Burst");
		Near(new Vector3(3, 0, 0), pFirst.transform.position);

		// Reset leaves no emitter findable and detaches the reused instance from its new parent.
		pPool.Reset();
		Assert.Empty(GameObject.FindObjectsOfType(typeof(ParticleEmitter)));
		Assert.Null(pFirst.transform.parent);
	}

	[Fact]
	public void MaterialAnimatorScrollsWrapsPast64AndResetsOutsidePlay()
	{
		Material pMaterial = new Material();
		// At speeds 60 and 2, half a second gives (30, 1); after 1.5 seconds x reaches 90, which
		// wraps past 64 to 26, and y reaches 3.
		BobbingUVAnimation pScroll = new BobbingUVAnimation { m_Material = pMaterial, m_TextureName = "_MainTex", m_SpeedX = 60, m_SpeedY = 2 };
		new GameObject("Back").AddComponent<MaterialAnimator>().m_UVAnimations = new[] { pScroll };
		Host.Step(0.5f);
		Near(new Vector2(30, 1), pMaterial.GetTextureOffset("_MainTex"));
		Host.Step(0.5f);
		Host.Step(0.5f);
		Near(new Vector2(26, 3), pMaterial.GetTextureOffset("_MainTex"));

		// With play mode off, one step zeroes both the material offset and the scroller's stored
		// offset.
		Application.isPlaying = false;
		Host.Step(0.5f);
		Near(Vector2.zero, pMaterial.GetTextureOffset("_MainTex"));
		Near(Vector2.zero, pScroll.m_vCurrentOffset);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TesterLogsRenderersWithANonUniformScale(bool _bCheckScale)
	{
		GameObject pStretched = new GameObject("Stretched");
		// Only Stretched has both a renderer and a non-uniform scale; Uniform keeps unit scale and
		// Bare has no renderer, so neither is logged.
		pStretched.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Rock" };
		pStretched.transform.localScale = new Vector3(1, 2, 1);
		new GameObject("Uniform").AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Rock" };
		new GameObject("Bare").transform.localScale = new Vector3(3, 1, 1);
		new GameObject("Tester").AddComponent<Tester>().CheckScale = _bCheckScale;
		// Console output is redirected to capture the tester's log and restored right after the
		// step.
		TextWriter pOut = Console.Out;
		StringWriter pLog = new StringWriter();
		Console.SetOut(pLog);
		Host.Step(0.1f);
		Console.SetOut(pOut);

		Assert.Equal(_bCheckScale ? "[log] Stretched Mat: Rock Scale: (1, 2, 1)\n" + System.Environment.NewLine : "", pLog.ToString());
	}

	[Fact]
	public void GameObjUtilPassesTheWholeTreeAndFindsRoots()
	{
		GameObject pRoot = new GameObject("Root");
		GameObject pLeaf = new GameObject("Leaf");
		new GameObject("Branch").transform.parent = pRoot.transform;
		pLeaf.transform.parent = pRoot.transform.GetChild(0);
		new GameObject("Twig").transform.parent = pRoot.transform;
		new GameObject("Other");
		new GameObject("Hidden").active = false;
		string sVisited = "";
		// PassAll visits depth first in parent-before-child order, so Leaf comes between Branch
		// and Twig; Other and Hidden are outside Root and are skipped.
		GameObjUtil.PassAll(pRoot, o => sVisited += o.name + " ");

		Assert.Equal("Root Branch Leaf Twig ", sVisited);
		Assert.Same(pRoot, GameObjUtil.GetParentRoot(pLeaf));
		// Only active parentless objects count as roots, so the inactive Hidden is left out.
		Assert.Equal(new[] { "Root", "Other" }, Array.ConvertAll(GameObjUtil.GetAllRootObjects(), o => o.name));
	}
}
