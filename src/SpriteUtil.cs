/*
 * Loads textures by a relative name, first from a file under the app's persistent data folder and
 * otherwise from Resources, and wraps them or a region of them in sprites pivoted at their centre.
 * Sprite getters that take a name go through GetTexture or a getTexture overload. The card, skill
 * and icon texture getters pass a fallback resource name that is tried when the first name finds
 * nothing. Region variants treat x and y as the region's centre and subtract half the size to get
 * its corner. A name found neither on disk nor in Resources, with no fallback that resolves, gives
 * null.
 */
using UnityEngine;
using System.IO;

public class SpriteUtil 
{
    public static  Sprite GetSprite ( string uri )
    {
		Texture2D img = GetTexture(uri);
		if(img != null) {
        	return Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
		}
		return null;
	}
	
	/// <summary>
	/// Unlike GetSprite, the disk lookup adds no ".png" suffix, and a miss falls back to the
	/// "icons/999" resource before giving null.
	/// </summary>
	public static  Sprite GetAvatorSprite ( string uri )
    {
		Texture2D img = getCardAvatarTexture(uri);
		if(img != null) {
        	return Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
		}
		return null;
	}
	
	public static Sprite GetIconSprite(string uri) {
		Texture2D img = getIconTexture(uri);
		if(img != null) {
        	return Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
		}
		return null;
	}
	
	/// <summary>
	/// The rectangle uses the caller's width and height rather than the loaded image's size, so
	/// they must fit inside the texture that LoadImage produced.
	/// </summary>
	public static Sprite getSprite(string uri, int width,int height) {  
        Texture2D img = getTexture(uri,width,height);
		
		if(img != null) {
        	return Sprite.Create(img, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		}
		return null;  
	} 
	
	public static Sprite getSprite(Texture2D texture, int width,int height) {
		if(texture != null) {
        	return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		}
		return null;  
	} 
	
	/// <summary>
	/// spriteWidth is halved before use, and the strip spans the full height: spriteWidth 200 and x
	/// 300 give a strip 100 wide running from 250 to 350.
	/// </summary>
	public static Sprite getVerticalSprite(string uri , int width , int height , int spriteWidth  , int x , int y) {
				
		 Texture2D img = getTexture(uri,width,height);
		 spriteWidth /= 2;
		if(img != null) {
			return Sprite.Create(img, new Rect(x - spriteWidth/2, 0,spriteWidth,height), new Vector2(0.5f, 0.5f));
		}
		return null; 
	} 
	
	public static Sprite getHorizontalSprite(string uri , int width , int height , int spriteHeight  , int x , int y) {
				
		 Texture2D img = getTexture(uri,width,height);
		if(img != null) {
			return Sprite.Create(img, new Rect(0, y - spriteHeight/2,width,spriteHeight), new Vector2(0.5f, 0.5f));
		}
		return null; 
	}

   public static Sprite getPartSprite(string uri, int width, int height, int spriteWidth, int spriteHeight, int x, int y) 
   { 
	   Texture2D img = getTexture (uri, width, height);
	   if(img != null) {
	   	    // Copies the centred block into a texture of its own, so the sprite doesn't share the
	   	    // source texture: spriteWidth 64 at x 100 reads columns 68 to 131.
	   	    Texture2D tex = new Texture2D(spriteWidth, spriteHeight); 
			Color[] colors = img.GetPixels (x-spriteWidth/2, y-spriteHeight/2,spriteWidth, spriteHeight); 
			tex.SetPixels (colors); 
			// Apply uploads the pixels set above; without it the sprite would show the new
			// texture's initial contents.
			tex.Apply (); 
			return Sprite.Create(tex,new Rect(0, 0, spriteWidth, spriteHeight) , new Vector2(0.5f, 0.5f));
		}
			 
		return null; 
   } 

	 public static Sprite getPartSprite(Texture2D texture, int spriteWidth, int spriteHeight, int x, int y)  {
	   if(texture != null) {	
		    return Sprite.Create(texture,new Rect(x-spriteWidth/2, y-spriteHeight/2 ,spriteWidth, spriteHeight) , new Vector2(0.5f, 0.5f));
		}
			 
		return null; 
   } 
	     
    /// <summary>
    /// Both sizes are halved before the centred rectangle is cut, so spriteWidth 128 at x 200 spans
    /// 168 to 232. The source texture is shared, not copied.
    /// </summary>
    public static Sprite getPartSprite(string uri, int width, int height, int spriteWidth, int spriteHeight, int x, int y, int c) 
   { 
           Texture2D img = getTexture(uri,width,height);
		   spriteWidth /= 2;
		   spriteHeight /= 2;	
	       if(img != null) {
		       return Sprite.Create(img,new Rect(x - spriteWidth/2, y - spriteHeight/2 , spriteWidth , spriteHeight) , new Vector2(0.5f, 0.5f));
	       }
		
	       return null; 
   } 
	
	/// <summary>
	/// The disk file is looked up as the name plus ".png", while the Resources lookup uses the bare
	/// name. The 1x1 starting size is replaced by the image's own size when LoadImage succeeds.
	/// </summary>
	public static Texture2D GetTexture(string uri) {
		Texture2D img;
		string path = Path.Combine(Application.persistentDataPath,uri);
		path += ".png";
		if (File.Exists(path)) {  
			byte[] bytes = File.ReadAllBytes(path);  
			img = new Texture2D(1,1,TextureFormat.ARGB32,false);
			img.LoadImage(bytes);
		}
		else {
			img = Resources.Load(uri) as Texture2D;
		}
		return img;
	}
	
	/// <summary>
	/// Unlike GetTexture, no extension is appended to the disk path. width and height only set the
	/// starting size, which LoadImage replaces with the image's own size.
	/// </summary>
	public static Texture2D getTexture(string uri, int width, int height) {
		Texture2D img;
		string path = Path.Combine(Application.persistentDataPath,uri);
		if (File.Exists(path)) {  
			byte[] bytes = File.ReadAllBytes(path);  
			img = new Texture2D(width, height);
		    img.LoadImage(bytes);
		}
		else {		
			img = Resources.Load(uri) as Texture2D;
		}
		
		return img;
	}

	 public static Texture getPartTexture(string uri, int width, int height, int spriteWidth, int spriteHeight, int x, int y) 
   { 
	   Texture2D img = getTexture (uri, width, height);
	   // As in getPartSprite, a uri that finds no texture gives null.
	   if(img == null) {
		   return null;
	   }
	   Texture2D tex = new Texture2D(spriteWidth, spriteHeight); 
		Color[] colors = img.GetPixels (x-spriteWidth/2, y-spriteHeight/2,spriteWidth, spriteHeight); 
		tex.SetPixels (0, 0, spriteWidth, spriteHeight, colors); 
		tex.Apply (); 
		return tex;
		 
		
	} 
	
	/// <summary>
	/// Tries uri, then def with the same sizes, so the result is null only when neither name
	/// resolves.
	/// </summary>
	public static Texture2D getTexture(string uri, int width, int height, string def) {
		
		Texture2D tex = getTexture(uri,width,height);
		 
		if(tex == null) {
	   		tex = getTexture(def,width,height);
		}
		return tex;
	}
	
	public static Texture2D getCardBattleTexture(string uri) {
		return getTexture(uri,216,360,"Card/1000");
	}
	
	public static Texture2D getCardAvatarTexture(string uri) {
		return getTexture(uri,128,128,"icons/999");
	}
	
	public static Texture2D getCardMainTexture(string uri) {
		return getTexture(uri,432,720,"Card/1000_1");
	}
	
	public static Texture2D getSkillTexture(string uri) {
		return getTexture(uri,128,128,"Skill/30067");
	}
	
	public static Texture2D getIconTexture(string uri) {
			return getTexture(uri,128,128,"icons/50000");
	}
}
