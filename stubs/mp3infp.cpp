/*
 * Replacement for mp3infp.dll, the Windows tag-reading DLL, on this machine: the four functions
 * that mp3infpData imports, reading MP3 (ID3v1, ID3v2, play time) and WAV (INFO tag, play time)
 * files through TagLib. App.config maps mp3infp.dll to this library (libmp3infp.so).
 */
#include <cctype>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <map>
#include <string>

#include <taglib/id3v1tag.h>
#include <taglib/id3v2tag.h>
#include <taglib/infotag.h>
#include <taglib/mpegfile.h>
#include <taglib/wavfile.h>

// What the last mp3infp_Load read: the file's type and its values by name.
static int loaded_type = 0;
static std::map<std::string, std::string> loaded_values;

static void put_value(const char *name, const TagLib::String &value)
{
	if (!value.isEmpty())
		loaded_values[name] = value.to8Bit(true);
}

static void put_tag(const char *title, const char *artist, const char *album, TagLib::Tag *tag)
{
	if (!tag)
		return;
	put_value(title, tag->title());
	put_value(artist, tag->artist());
	put_value(album, tag->album());
}

static void put_length(TagLib::AudioProperties *properties)
{
	if (properties)
		loaded_values["LENGTH"] = std::to_string(properties->lengthInSeconds());
}

extern "C" {

int mp3infp_GetVer()
{
	return 0x0100;
}

// 0 when the file could be read, 1 when not.
int mp3infp_Load(void *hWnd, const char *szFileName)
{
	(void)hWnd;
	loaded_type = 0;
	loaded_values.clear();
	if (!szFileName)
		return 1;

	std::string path = szFileName;
	if (path.size() >= 2 && std::isalpha((unsigned char)path[0]) && path[1] == ':')
		path.erase(0, 2);
	for (char &c : path)
		if (c == '\\')
			c = '/';
	std::string::size_type dot = path.find_last_of('.');
	std::string ext = dot == std::string::npos || path.find('/', dot) != std::string::npos ? "" : path.substr(dot);
	for (char &c : ext)
		c = (char)std::tolower((unsigned char)c);

	if (ext == ".mp3")
	{
		TagLib::MPEG::File file(path.c_str());
		if (!file.isValid())
			return 1;
		put_tag("INAM_v1", "IART_v1", "IPRD_v1", file.ID3v1Tag());
		put_tag("INAM_v2", "IART_v2", "IPRD_v2", file.ID3v2Tag());
		put_length(file.audioProperties());
		loaded_type = 1;
	}
	else if (ext == ".wav")
	{
		TagLib::RIFF::WAV::File file(path.c_str());
		if (!file.isValid())
			return 1;
		if (file.hasInfoTag())
			put_tag("INAM", "IART", "IPRD", file.InfoTag());
		put_length(file.audioProperties());
		loaded_type = 2;
	}
	else
	{
		FILE *f = std::fopen(path.c_str(), "rb");
		if (!f)
			return 1;
		std::fclose(f);
	}
	return 0;
}

// 1: MP3, 2: WAV, 0: anything else.
int mp3infp_GetType()
{
	return loaded_type;
}

// True when the loaded file has the value; *buf then gets a malloc'd UTF-8 copy, which the caller frees.
int mp3infp_GetValue(const char *szValueName, char **buf)
{
	if (!szValueName || !buf)
		return 0;
	std::map<std::string, std::string>::const_iterator it = loaded_values.find(szValueName);
	if (it == loaded_values.end())
		return 0;
	*buf = strdup(it->second.c_str());
	return 1;
}

}
