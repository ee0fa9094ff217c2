/* Stand-in for the Mac social plug-in library "SocialNetworkingPlugin" (Facebook login and dialogs, Twitter login,
   image post and web intent, sharing): not the real plug-in; no network, no account. Each call queues the events the
   real library would send; SocialStandIn_Pump (the host, once a frame) hands them to the registered callback. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*SocialCallback)(const char *method, const char *arg);

typedef struct Event { char *method, *arg; struct Event *next; } Event;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Event *head, *tail;
static SocialCallback callback;
static char *appId, *token;
static int counter, failCount;

static char *copy(const char *s) { return strdup(s ? s : ""); }

static void queue(const char *method, const char *arg)
{
	Event *e = calloc(1, sizeof(Event));
	e->method = copy(method);
	e->arg = copy(arg);
	if (tail) tail->next = e; else head = e;
	tail = e;
}

/* Called with the lock held: whether this call is one the tests asked to fail. */
static int failing(void)
{
	if (failCount <= 0) return 0;
	failCount--;
	return 1;
}

void SocialStandIn_RegisterCallback(SocialCallback cb)
{
	pthread_mutex_lock(&lock);
	callback = cb;
	pthread_mutex_unlock(&lock);
}

void SocialStandIn_FailNext(int count)
{
	pthread_mutex_lock(&lock);
	failCount = count;
	pthread_mutex_unlock(&lock);
}

/* Delivers what was queued before this call; events queued while delivering wait for the next pump. */
void SocialStandIn_Pump(void)
{
	pthread_mutex_lock(&lock);
	Event *e = callback ? head : NULL;
	SocialCallback cb = callback;
	if (e) head = tail = NULL;
	pthread_mutex_unlock(&lock);
	while (e) {
		Event *next = e->next;
		cb(e->method, e->arg);
		free(e->method);
		free(e->arg);
		free(e);
		e = next;
	}
}

void _facebookInit(const char *id)
{
	pthread_mutex_lock(&lock);
	free(appId);
	appId = copy(id);
	pthread_mutex_unlock(&lock);
}

/* A kept session is reported again unless a relogin is forced; otherwise the sign-in makes a new token. */
void _facebookLogin(const char *permissions, int forceRelogin)
{
	char made[48];
	pthread_mutex_lock(&lock);
	if (!appId || !*appId)
		queue("FacebookMac.didFailWithError", "The Facebook SDK was not initialised with an app id");
	else if (failing())
		queue("FacebookMac.didFailWithError", "The user cancelled the login");
	else {
		if (!token || forceRelogin) {
			snprintf(made, sizeof made, "standin-token-%d", ++counter);
			free(token);
			token = copy(made);
		}
		queue("FacebookMac.didReceiveAccessToken", token);
	}
	pthread_mutex_unlock(&lock);
}

/* The caller (the runtime's marshaller) frees the returned copy. */
const char *_facebookGetAccessToken(void)
{
	pthread_mutex_lock(&lock);
	char *s = copy(token);
	pthread_mutex_unlock(&lock);
	return s;
}

/* The dialog redirects to redirectUrl with its result: the new request's id for "apprequests", else the post's id. */
void _facebookShowDialog(const char *dialog, const char *redirectUrl, const char *parameters)
{
	pthread_mutex_lock(&lock);
	if (!token)
		queue("FacebookMac.dialogFailed", "No user is logged in");
	else if (failing())
		queue("FacebookMac.dialogFailed", "The user cancelled the dialog");
	else {
		const char *url = redirectUrl && *redirectUrl ? redirectUrl : "http://your_site";
		size_t n = strlen(url) + 64;
		char *result = malloc(n);
		snprintf(result, n, "%s%c%s=%d", url, strchr(url, '?') ? '&' : '?',
			dialog && !strcmp(dialog, "apprequests") ? "request" : "post_id", ++counter);
		queue("FacebookMac.dialogFinishedWithUrl", result);
		free(result);
	}
	pthread_mutex_unlock(&lock);
}

/* The sign-in window authorises the request token and answers with it and a verifier, as the OAuth callback does. */
void _twitterLogin(const char *requestToken)
{
	pthread_mutex_lock(&lock);
	if (!requestToken || !*requestToken || failing())
		queue("TwitterMac.loginFailed", "");
	else {
		size_t n = strlen(requestToken) + 64;
		char *result = malloc(n);
		snprintf(result, n, "oauth_token=%s&oauth_verifier=standin-verifier-%d", requestToken, ++counter);
		queue("TwitterMac.loginFinished", result);
		free(result);
	}
	pthread_mutex_unlock(&lock);
}

/* Succeeds when there is an authorisation header and the image can be read; the reply is the new tweet as JSON. */
void _twitterPostImage(const char *status, const char *pathToImage, const char *header)
{
	FILE *image = pathToImage ? fopen(pathToImage, "rb") : NULL;
	if (image) fclose(image);
	pthread_mutex_lock(&lock);
	if (!header || !*header)
		queue("TwitterMac.postImageFailed", "No authorisation header");
	else if (!image)
		queue("TwitterMac.postImageFailed", "The image could not be read");
	else if (failing())
		queue("TwitterMac.postImageFailed", "The request failed");
	else {
		const char *s = status ? status : "";
		char *json = malloc(strlen(s) * 6 + 64), *o = json;
		o += sprintf(o, "{\"id_str\":\"%d\",\"text\":\"", ++counter);
		for (; *s; s++) {
			unsigned char c = (unsigned char)*s;
			if (c == '"' || c == '\\') o += sprintf(o, "\\%c", c);
			else if (c < 0x20) o += sprintf(o, "\\u%04x", c);
			else *o++ = (char)c;
		}
		strcpy(o, "\"}");
		queue("TwitterMac.postImageSucceeded", json);
		free(json);
	}
	pthread_mutex_unlock(&lock);
}

void _twitterShowWebIntent(const char *text, const char *url)
{
	pthread_mutex_lock(&lock);
	queue(failing() ? "TwitterMac.webIntentCanceled" : "TwitterMac.webIntentFinished", "");
	pthread_mutex_unlock(&lock);
}

/* A service can share when it is named and there is at least one item (items is a JSON array). */
int _sharingCanShareItems(const char *items, const char *service)
{
	return service && *service && items && strchr(items, '"') != NULL;
}

void _sharingShareItems(const char *items, const char *service)
{
	pthread_mutex_lock(&lock);
	if (!_sharingCanShareItems(items, service))
		queue("SharingMac.didFailToShareItems", "The service cannot share these items");
	else if (failing())
		queue("SharingMac.didFailToShareItems", "The user cancelled sharing");
	else
		queue("SharingMac.didShareItems", "");
	pthread_mutex_unlock(&lock);
}
