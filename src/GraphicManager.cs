/*
 * Caches textures by file name so repeated sprites share one loaded texture until ClearCache
 * disposes them all.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen
{
	public static class GraphicManager
	{
		static Dictionary<string, Texture2D> TextureCache = new Dictionary<string, Texture2D>();
		static Dictionary<string, TextureInfo> TextureInfoCache = new Dictionary<string, TextureInfo>();
		/// <summary>
		/// Loads a file on first request only; each call returns a new SpriteUV over the cached
		/// TextureInfo, with a 1x1 tile grid and its quad sized to the texture's size.
		/// </summary>
		public static SpriteUV SpriteFromFile(string filename){			
			if(!TextureCache.ContainsKey(filename)){
				TextureCache.Add(filename, new Texture2D(filename, false));
				TextureInfoCache.Add(filename, new TextureInfo(TextureCache[filename], new Vector2i(1, 1)));
			}
			// using caches.
			Texture2D tex = TextureCache[filename];
			TextureInfo tinfo = TextureInfoCache[filename];
			SpriteUV s = new SpriteUV(tinfo);
			s.Quad.S = tinfo.TextureSizef;
			return s;
		}
		
		/// <summary>
		/// Disposes both caches' entries before emptying them, so sprites made earlier keep
		/// disposed textures.
		/// </summary>
		public static void ClearCache(){
			foreach(string key in TextureCache.Keys){
				TextureCache[key].Dispose();
				TextureInfoCache[key].Dispose();
			}			
			TextureCache.Clear();
			TextureInfoCache.Clear();
		}
	}
}
