<html>
<head>
<title>fenvozo administration - MIME type</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>MIME type</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="mimetype_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Extension</td><td><input type="text" name="extension" value="%extension%" size="20"></td></tr>
<tr><td>Content type</td><td><input type="text" name="content_type" value="%content_type%" size="40"></td></tr>
<tr><td>Icon</td><td><input type="text" name="icon" value="%icon%" size="40"></td></tr>
<tr><td>Type description</td><td><input type="text" name="type" value="%type%" size="40"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
