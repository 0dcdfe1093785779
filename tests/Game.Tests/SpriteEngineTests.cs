/*
 * Checks FSpriteEngine by reading back the vertices, UVs and colours it writes into its shared
 * mesh, four vertices per sprite starting at vertDataId * 4. The tests cover a sprite's quad and
 * tint, ordering by moving quads, redraws after parent and child changes, a mesh that resizes
 * while animating, tweens dropped by clear, and FParticleEngine giving back a particle place when
 * the sprite engine is full.
 */
using UnityEngine;
using Xunit;

public class SpriteEngineTests : PlayerTest
{
	FSpriteEngine m_engine;

	public SpriteEngineTests()
	{
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		// The 256 and 128 act as the texture size: the UV checks below divide the frame's pixel
		// rectangle by them.
		m_engine = new FSpriteEngine(new Material((Shader)null), cam, 8, 4, 256, 128, false, false);
	}

	/// <summary>
	/// Reads the quad fresh from the mesh on each call, because reordering moves a sprite's quad to
	/// another vertDataId.
	/// </summary>
	Vector3[] Quad(int spriteId)
	{
		Vector3[] all = m_engine.m_mesh.vertices;
		int first = m_engine.m_sprites[spriteId].vertDataId * 4;
		return new Vector3[] { all[first], all[first + 1], all[first + 2], all[first + 3] };
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Uses a tolerance because the corners come from float arithmetic on position, frame size
		// and scale.
		Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void WritesTheQuadUVsAndColourOfASpriteFromItsFrameAndHidesIt()
	{
		// The 64 x 32 frame is centred on (10, 20), so x spans 10 ± 32 = -22..42 and y spans 20 ±
		// 16 = 4..36.
		int id = m_engine.addSprite(new Vector3(10f, 20f, 0f), new FFrame(32, 16, 64, 32));
		m_engine.setSpriteColor(id, Color.red);
		m_engine.update();

		// corners: top right, bottom right, bottom left, top left; half sizes 32 x 16
		Vector3[] quad = Quad(id);
		Near(new Vector3(42f, 36f, 0f), quad[0]);
		Near(new Vector3(42f, 4f, 0f), quad[1]);
		Near(new Vector3(-22f, 4f, 0f), quad[2]);
		Near(new Vector3(-22f, 36f, 0f), quad[3]);
		int first = m_engine.m_sprites[id].vertDataId * 4;
		Vector2[] uv = m_engine.m_mesh.uv;
		// U runs from 32/256 = 0.125 to 96/256 = 0.375. V is flipped: 1 - 16/128 = 0.875 at the
		// top and 1 - 48/128 = 0.625 at the bottom.
		Assert.Equal(new Vector2(0.375f, 0.875f), uv[first]);
		Assert.Equal(new Vector2(0.125f, 0.625f), uv[first + 2]);
		Assert.Equal(Color.red, m_engine.m_mesh.colors[first + 3]);

		// faded, then tinted without alpha: it stays faded
		m_engine.setSpriteAlpha(id, 0.25f);
		m_engine.setSpriteColor(id, Color.green, false);
		m_engine.update();
		Assert.Equal(new Color(0f, 1f, 0f, 0.25f), m_engine.m_mesh.colors[first]);

		m_engine.setSpriteVisibility(id, false);
		m_engine.update();
		// A hidden sprite keeps its slot, but all four of its vertices are collapsed to zero, so
		// nothing is drawn.
		Assert.All(Quad(id), v => Assert.Equal(Vector3.zero, v));
	}

	[Fact]
	public void OrdersSpritesByMovingTheirQuadsInTheMesh()
	{
		int front = m_engine.addSprite(new Vector3(100f, 0f, 0f), new FFrame(0, 0, 10, 10));
		int back = m_engine.addSprite(new Vector3(-100f, 0f, 0f), new FFrame(0, 0, 10, 10));
		m_engine.setSpriteOrder(front, 10);
		m_engine.setSpriteOrder(back, -5);
		m_engine.update();

		// Order -5 moves back to quad 0 and order 10 moves front to quad 3. Vertex 0 is then
		// back's top right, at (-100 + 5, 0 + 5).
		Assert.Equal(0, m_engine.m_sprites[back].vertDataId);
		Assert.Equal(3, m_engine.m_sprites[front].vertDataId);
		Near(new Vector3(-95f, 5f, 0f), m_engine.m_mesh.vertices[0]);
		Near(new Vector3(105f, 5f, 0f), Quad(front)[0]);
	}

	[Fact]
	public void ASpriteTakenFromItsParentOrPutWithItsChildrenUnderAnotherIsStillRedrawn()
	{
		int parent = m_engine.addSprite(new Vector3(0f, 0f, 0f), new FFrame(0, 0, 10, 10));
		int child = m_engine.addSprite(new Vector3(50f, 0f, 0f), new FFrame(0, 0, 10, 10));
		int grandchild = m_engine.addSprite(new Vector3(80f, 0f, 0f), new FFrame(0, 0, 10, 10));
		m_engine.addChildToSprite(parent, child);
		m_engine.update();
		m_engine.removeChildFromSprite(parent, child);
		m_engine.setSpritePosition(child, new Vector3(60f, 0f, 0f), false);
		m_engine.update();
		// Once removed from its parent, the child is placed by its own position, so its top right
		// is at 60 + 5 = 65.
		Near(new Vector3(65f, 5f, 0f), Quad(child)[0]);

		// the child with a child of its own put under the first sprite: a change to the grandchild is drawn
		m_engine.addChildToSprite(child, grandchild);
		m_engine.addChildToSprite(parent, child);
		m_engine.update();
		m_engine.setSpriteScale(grandchild, 2f);
		m_engine.update();
		// Scale 2 doubles the half size from 5 to 10, so the grandchild at 80 has its top right at
		// (90, 10).
		Near(new Vector3(90f, 10f, 0f), Quad(grandchild)[0]);
	}

	[Fact]
	public void AResizedMeshKeepsAnimatingAndACleanedEngineForgetsItsTweens()
	{
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		FSpriteEngine engine = new FSpriteEngine(new Material((Shader)null), cam, 8, 4, 256, 128, true, true);
		AnimStrip[] strips = FAnimSupport.stripStorage;
		AnimStrip blink = new AnimStrip();
		blink.frameCount = 2;
		blink.loops = -1;
		blink.animStyle = AnimStyle.LOOP;
		blink.frames = new FFrame[] { new FFrame(0, 0, 10, 10), new FFrame(10, 0, 10, 10) };
		blink.frameTime = new int[] { 1, 1 };
		// stripStorage is static. The test swaps in one two-frame looping strip, and the finally
		// restores the old array for other tests.
		FAnimSupport.stripStorage = new AnimStrip[] { blink };
		try
		{
			int first = engine.addSprite(Vector3.zero, new FFrame(0, 0, 10, 10));
			int animated = engine.addSprite(Vector3.zero, new FFrame(0, 0, 10, 10));
			engine.setSpriteAnimation(animated, 0);
			engine.update();
			engine.removeSprite(first);
			engine.update();
			// Four UVs means the mesh has shrunk to the one sprite left, and updating the animated
			// sprite works with it.
			Assert.Equal(4, engine.m_mesh.uv.Length);
		}
		finally
		{
			FAnimSupport.stripStorage = strips;
		}

		int tweened = engine.addSprite(Vector3.zero, new FFrame(0, 0, 10, 10));
		engine.addTweenToSprite(tweened, TweenProperty.position, TweenStyle.linear, Vector3.zero, new Vector3(100f, 0f, 0f), 1f);
		engine.clear();
		int fresh = engine.addSprite(new Vector3(5f, 5f, 0f), new FFrame(0, 0, 10, 10));
		// clear frees the slots, so the next sprite reuses the tweened sprite's id. The tween from
		// before the clear must not move it off (5, 5).
		Assert.Equal(tweened, fresh);
		RunFrames(1);
		engine.update();
		Assert.Equal(new Vector3(5f, 5f, 0f), engine.m_sprites[fresh].globalPos);
	}

	[Fact]
	public void AParticleThatGetsNoSpriteGivesBackItsPlace()
	{
		FParticleEngine particles = new FParticleEngine(2, m_engine);
		int[] sprites = new int[4];
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i] = m_engine.addSprite(Vector3.zero, new FFrame(0, 0, 10, 10));
		}
		for (int i = 0; i < 3; i++)
		{
			// All four sprites are in use, so each try returns -1. If a failed try kept one of the
			// two particle places, the try after the removal would find none left.
			Assert.Equal(-1, particles.createParticle(new FFrame(0, 0, 4, 4), 1f, Vector2.zero, Vector2.one, Vector2.zero, 100f, 60, 0));
		}
		m_engine.removeSprite(sprites[0]);
		Assert.True(particles.createParticle(new FFrame(0, 0, 4, 4), 1f, Vector2.zero, Vector2.one, Vector2.zero, 100f, 60, 0) >= 0);
	}
}
